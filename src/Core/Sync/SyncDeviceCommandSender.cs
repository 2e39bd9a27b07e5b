/*
 * Sends sync-related commands to a device: screen lock and unlock, the sync image, the clock and a
 * reboot. Each Begin method pushes the caller's end action onto the delegate holder under this
 * instance and sends its command through the device state tracker, with
 * CheckResponseAndCallEndAction as the callback. That callback records any null or failed response
 * in the error collector, then pops and starts the end action. The end action therefore runs
 * whether or not the command succeeded, and failures are found in the error collector. The sync
 * image is written to disk from an embedded resource when the instance is built.
 */
using System;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class SyncDeviceCommandSender : SyncDeviceCommandSenderBase, ISyncDeviceCommandSender
    {
        #region Constants

        /// <summary>
        /// Joined with SyncImageName to name the embedded resource; the file on disk keeps only
        /// SyncImageName.
        /// </summary>
        private const string ResourcePrefix = "WelroLio.UI.Resources.Images.";
        private const string SyncImageName = "syncscreen.bmp";

        private const string BeginSyncCommandName = "BeginSync";
        private const string BeginSetSyncImageCommandName = "SetSyncImage";
        private const string SetClockCommandName = "SetClock";
        private const string EndSyncCommandName = "EndSync";

        #endregion

        #region Fields

        private readonly ISimpleDelegateHolder _delegateHolder;
        private readonly IDeviceFactory _deviceFactory;
        private readonly ISyncDeviceStateTracker _deviceStateTracker;
        private readonly ISyncAppFileUtility _syncAppFileUtility;

        #endregion

        #region Constructor

        public SyncDeviceCommandSender(ISimpleDelegateHolder delegateHolder, IDeviceFactory deviceFactory,
            ISyncDeviceStateTracker deviceStateTracker, ISyncErrorCollector syncErrorCollector, 
            ISyncAppFileUtility syncAppFileUtility)
            : base(syncErrorCollector)
        {
            _delegateHolder = delegateHolder;
            _deviceFactory = deviceFactory;
            _deviceStateTracker = deviceStateTracker;
            _syncAppFileUtility = syncAppFileUtility;
            // Runs once per instance at construction, so the image file is in the SyncResources
            // folder before BeginSetSyncImage reads it from there.
            SaveResourceFileToDisk();
        }

        #endregion

        #region Methods

        private void SaveResourceFileToDisk()
        {
            _syncAppFileUtility.WriteEmbeddedResourceInSpecialSyncAppFolder(ResourcePrefix+SyncImageName, SpecialSyncAppFolders.SyncResources, SyncImageName);
        }

        public bool BeginLockScreenForDeviceSync(string deviceId, Action endAction)
        {
            return SendCommandNamed(deviceId, BeginSyncCommandName, endAction);
        }

        public bool BeginSetSyncImage(string deviceId, Action endAction)
        {
            // Pushed before the command is built, so the callback has an action to pop.
            StoreDesiredPostCommandAction(endAction);

            using (var command = _deviceFactory.CreateCommandWrapper(BeginSetSyncImageCommandName))
            {
                var filepath = _syncAppFileUtility.GetFileInSpecialSyncAppFolder(SpecialSyncAppFolders.SyncResources, SyncImageName);

                // The command and the bitmap wrapper are both disposed as soon as
                // SendCommandToDevice returns.
                using (var bitmapData = new XRDataWrapper(filepath))
                {
                    command.Data = bitmapData;

                    // Returns the tracker's result for sending; the command's own outcome comes
                    // through the callback.
                    return _deviceStateTracker.SendCommandToDevice(deviceId, command, CheckResponseAndCallEndAction);
                }
            }
        }
        
        public bool BeginSendSetClockCommand(string deviceId, DateTime value, Action endAction)
        {
            StoreDesiredPostCommandAction(endAction);

            if (IsLogInfoEnabled)
            {
                Log.InfoFormat("Setting device clock to [{0}]...", value.ToString());
            }

            using (var command = _deviceFactory.CreateCommandWrapper(SetClockCommandName))
            {
                // The six date and time parts are sent as separate string arguments; fractions of
                // a second and the DateTimeKind are not sent.
                command.SetArgument("Year", value.Year.ToString());
                command.SetArgument("Month", value.Month.ToString());
                command.SetArgument("Day", value.Day.ToString());
                command.SetArgument("Hour", value.Hour.ToString());
                command.SetArgument("Minute", value.Minute.ToString());
                command.SetArgument("Second", value.Second.ToString());

                return _deviceStateTracker.SendCommandToDevice(deviceId, command, CheckResponseAndCallEndAction);
            }
        }

        public bool BeginUnlockScreenForDeviceSync(string deviceId, Action endAction)
        {
            return SendCommandNamed(deviceId, EndSyncCommandName, endAction);
        }

        public bool BeginRebootDevice(string deviceId, Action endAction)
        {
            StoreDesiredPostCommandAction(endAction);
            // Set before the reboot request and cleared in CheckResponseAndCallEndAction, so it
            // stays true until a response arrives for any command routed through that callback.
            IsProcessingDeviceReboot = true;

            return _deviceStateTracker.RebootDevice(deviceId, CheckResponseAndCallEndAction);
        }

        public bool IsProcessingDeviceReboot { get; private set; }

        #endregion

        #region Helper methods

        private void StoreDesiredPostCommandAction(Action endAction)
        {
            // add the end action onto the stack that is guaranteed to be called in the callback
            // The "correct" action may be different because another command is invoked internally,
            // so we'll use the most specific action for the callback
            _delegateHolder.PushDelegate(this, endAction);
        }

        /// <summary>
        /// Overload taking a plain Action: it pushes the action, then routes through the public
        /// overload with the shared response callback.
        /// </summary>
        private bool SendCommandNamed(string deviceId, string commandName, Action endAction)
        {
            StoreDesiredPostCommandAction(endAction);

            // delegate callbacks can either create a devicecommandwrapper, push it on the queue of delegates with a reference to self, and then
            // pop the callback and invoke it. This basic form uses the basic version of sendcommandnamed that fires off the pop etc
            return SendCommandNamed(deviceId, commandName, CheckResponseAndCallEndAction);
        }

        /// <summary>
        /// Pushes nothing, so the given callback receives the response directly and must not pop
        /// from the delegate holder for this call.
        /// </summary>
        public bool SendCommandNamed(string deviceId, string commandName,
            Action<IXRDeviceCommandResponseWrapper> endAction)
        {
            // however, they can also do this version with a predefined endAction - meaning the command-processing callback does not have to pop the endaction
            return _deviceStateTracker.SendCommandNamed(deviceId, commandName, endAction);
        }

        /// <summary>
        /// Clears the reboot flag first, then records errors, then pops this instance's most
        /// recently pushed action; the pop happens even for null or failed responses.
        /// </summary>
        private void CheckResponseAndCallEndAction(IXRDeviceCommandResponseWrapper response)
        {
            IsProcessingDeviceReboot = false;
            CheckDeviceResponseSuccess(response);
            _delegateHolder.PopAndBeginAction(this);
        }

        #endregion
    }
}
