/*
 * Runs a guarded device clean: after the user confirms in a dialog, a hidden clean command is sent
 * to the device, the device is then rebooted, and a success or error dialog ends the flow. Each
 * step continues in the callback of the previous device command. Each path through the flow ends
 * the update through the base class, which clears the busy flag and runs the caller's end action.
 * WasDeviceCleanedByLastRequest shows callers the outcome of the clean command and stays null when
 * the user declines.
 */
using System;
using System.Windows;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.UI;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Device
{
    [InjectedSingleton]
    public class DeviceCleanModel : BaseDeviceUpdateModel, IDeviceCleanModel
    {
        private const string CleanDeviceCommandName = "HiddenClean";

        private readonly ITimedSyncDialogShower _timedSyncDialogShower;

        public DeviceCleanModel(ISimpleDelegateHolder delegateHolder, ISyncDeviceStateTracker deviceStateTracker, ITimedSyncDialogShower timedSyncDialogShower)
            : base(delegateHolder, deviceStateTracker)
        {
            _timedSyncDialogShower = timedSyncDialogShower;
        }

        public void CleanDevice(string deviceId, Action endAction)
        {
            // Reset first so that a declined prompt reports null rather than the previous
            // request's result.
            WasDeviceCleanedByLastRequest = null;

            BeginUpdate(deviceId, endAction);

            // prompt user
            var response = _timedSyncDialogShower.ShowTopMostYesNoDialog(Properties.Resources.DeviceCleanModel_CleanDevicePromptTitle, Properties.Resources.DeviceCleanModel_CleanDevicePromptText, MessageBoxImage.Question);
            // The dialog result is nullable; only an explicit yes starts the clean, and any other
            // answer ends the update at once.
            if (response == true)
            {
                if (IsLogInfoEnabled)
                {
                    Log.InfoFormat("Starting clean of device [{0}] ...", deviceId);
                }

                // EndCleanDevice continues the flow when the device answers.
                _syncDeviceStateTracker.SendCommandNamed(deviceId, CleanDeviceCommandName, EndCleanDevice);
            }
            else
            {
                EndUpdate();
            }
        }

        public bool? WasDeviceCleanedByLastRequest { get; private set; }
        
        private void EndCleanDevice(IXRDeviceCommandResponseWrapper response)
        {
            // Recorded before the checks, so a null or failed response reads as false even when
            // the flow goes on.
            WasDeviceCleanedByLastRequest = response != null && response.IsSuccess;

            if (!CanContinueUpdate(response))
            {
                ShowCleanErrorDialog();

                return;
            }

            // Also reached when the clean command failed but the device is still connected, so the
            // reboot runs in that case too.
            _syncDeviceStateTracker.RebootDevice(_updateDeviceId, EndRebootDeviceAfterClean);
        }

        private void ShowCleanErrorDialog()
        {
            _timedSyncDialogShower.ShowTopMostMessageDialog(Properties.Resources.DeviceCleanModel_CleanErrorTitle, Properties.Resources.DeviceCleanModel_CleanErrorText, MessageBoxImage.Error);
        }
        
        private void EndRebootDeviceAfterClean(IXRDeviceCommandResponseWrapper response)
        {
            // just show message
            if (!CanContinueUpdate(response))
            {
                ShowCleanErrorDialog();

                return;
            }

            _timedSyncDialogShower.ShowTopMostMessageDialog(Properties.Resources.DeviceCleanModel_CleanSuccessTitle, Properties.Resources.DeviceCleanModel_CleanSuccessText, MessageBoxImage.Information);

            EndUpdate();
        }

        /// <summary>
        /// Returns false only after it has already called EndUpdate, so callers must not end the
        /// update again; a failed response still returns true while the device remains available.
        /// </summary>
        private bool CanContinueUpdate(IXRDeviceCommandResponseWrapper response)
        {
            if (response == null)
            {
                if (IsLogErrorEnabled)
                {
                    Log.Error("Null command response received (can happen at device departure).");
                }

                EndUpdate();

                return false;
            }

            // check results, but continue if device is still there (if they disconnect, we don't really care anymore if we got a good response or not)
            if (CheckWasResponseSuccessful(response))
            {
                return true;
            }

            // check if device is still there, and just end update if not
            if (_syncDeviceStateTracker.IsDeviceAvailable(_updateDeviceId))
            {
                return true;
            }

            if (IsLogErrorEnabled)
            {
                Log.ErrorFormat("Device [{0}] is no longer available, so aborting update process ...", _updateDeviceId);
            }

            EndUpdate();

            return false;
        }

        private static bool CheckWasResponseSuccessful(IXRDeviceCommandResponseWrapper response)
        {
            // Assumes the response carries its command, whose name is logged in both outcomes.
            var command = response.Command;
            if (response.IsSuccess)
            {
                if (IsLogDebugEnabled)
                {
                    Log.DebugFormat("Command [{0}] finished successfully.", command.Name);
                }

                return true;
            }

            if (IsLogErrorEnabled)
            {
                Log.ErrorFormat("Command [{0}] finished with error code [{1}].", command.Name, response.ErrorCodeString);
            }

            return false;
        }
    }
}
