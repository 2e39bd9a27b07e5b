/*
 * Enables files on a device one at a time, sending an EnableFandeck command for each file from the
 * base class's file enumerator. Each response callback updates the file that was just sent and, if
 * CanContinueUpdate allows it, moves on to the next file. When the enumerator is exhausted, the
 * status text is cleared and EndUpdate is called.
 */
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class SyncDeviceFileEnableModel : BaseSyncDeviceFileUpdateModel, ISyncDeviceFileEnableModel
    {
        #region Constants

        private const string EnableFileCommandName = "EnableFandeck";

        #endregion

        #region Fields

        private readonly IDeviceFactory _deviceFactory;

        #endregion

        #region Constructor

        public SyncDeviceFileEnableModel(ISimpleDelegateHolder delegateHolder,
            IDeviceFactory deviceFactory, ISyncDeviceStateTracker deviceStateTracker,
            ISyncErrorCollector syncErrorCollector)
            : base(delegateHolder, deviceStateTracker, syncErrorCollector)
        {
            _deviceFactory = deviceFactory;
        }

        #endregion

        #region Methods

        protected override void OnBeginFileUpdates()
        {
            ProcessNextSyncAction();
        }

        private void ProcessNextSyncAction()
        {
            // Files without a device file ID are logged and skipped by calling this method again,
            // so each such file in a row adds one level of call depth.
            if (_fileInfoEnumerator.MoveNext())
            {
                FileInfoItem fileInfo = _fileInfoEnumerator.Current;

                if (string.IsNullOrEmpty(fileInfo.DeviceFileId))
                {
                    if (IsLogErrorEnabled)
                    {
                        Log.ErrorFormat("Cannot enable file [{0}] because it does not have a device file ID.", fileInfo);
                    }

                    ProcessNextSyncAction();
                    return;
                }

                if (IsLogInfoEnabled)
                {
                    Log.InfoFormat("Enabling file [{0}] on device ...", fileInfo);
                }
                CurrentSyncStatus = string.Format(Properties.Resources.SyncDeviceFileEnableModel_EnablingFile, fileInfo.NameAndVersion);
                BeginEnableFile(fileInfo);
            }
            else
            {
                CurrentSyncStatus = null;

                if (IsLogDebugEnabled)
                {
                    Log.Debug("All files enabled.");
                }

                EndUpdate();
            }
        }

        private void BeginEnableFile(FileInfoItem fileInfo)
        {
            using (var command = _deviceFactory.CreateCommandWrapper(EnableFileCommandName))
            {
                SetCommandAttribute(command, "DeviceFileID", fileInfo.DeviceFileId);
                _syncDeviceStateTracker.SendCommandToDevice(_updateDeviceId, command, CheckCommandResponse);
            }
        }

        private void CheckCommandResponse(IXRDeviceCommandResponseWrapper response)
        {
            // The enumerator has not moved since the command was sent, so Current is still the
            // file this response belongs to.
            var lastFileInfo = _fileInfoEnumerator.Current;
            UpdateFileAfterSyncAction(lastFileInfo, response);

            // When CanContinueUpdate returns false, the chain stops here and ProcessNextSyncAction
            // is not called again.
            if (CanContinueUpdate(response, lastFileInfo))
            {
                ProcessNextSyncAction();
            }
        }

        /// <summary>
        /// A null response leaves the file unchanged; only a successful response clears
        /// RequiresEnablingAfterSync, so files that failed keep the flag.
        /// </summary>
        private static void UpdateFileAfterSyncAction(FileInfoItem lastFileInfo, IXRDeviceCommandResponseWrapper response)
        {
            if (response == null)
            {
                return;
            }

            if (response.IsSuccess)
            {
                lastFileInfo.RequiresEnablingAfterSync = false;
            }
        }

        #endregion
    }
}
