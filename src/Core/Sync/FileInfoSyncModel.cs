/*
 * Runs a file-information sync for one device as a chain of callbacks, each completion handler
 * starting the next step. Full syncs first verify the network, open a web-service session and
 * store the online file list, unless working offline. They then unlock the device screen, send the
 * device a GetFiles command and load the local cache before merging. Device-only syncs go straight
 * to the GetFiles step. The stored sync type is read again by later callbacks, and every change to
 * CurrentSyncStep raises property notifications so the status text follows the progress. EndSync
 * resets the step and dispatches the pending end action.
 */
using System;
using System.Linq;
using log4net;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Network;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;
using XRite.DeviceServices;
using FileInfo = WelroLio.Capsure.SyncWebService.FileInfo;

namespace WelroLio.Capsure.Core.Sync
{
	[InjectedSingleton]
	public class FileInfoSyncModel : BaseSyncModel, IFileInfoSyncModel
	{
		private const string GetFilesCommandName = "GetFiles";
		private readonly IFileInfoModel _fileInfoModel;
		private readonly ISyncWebServiceModel _syncWebServiceModel;
		private readonly IDeviceFileLocalCacheModel _deviceFileLocalCacheModel;
		private readonly IFileInfoMerger _fileInfoMerger;
		private readonly IDeviceFileRightsModel _deviceFileRightsModel;
		private readonly IDispatcherWrapper _dispatcherWrapper;
		private readonly IDeviceGetFilesResponseConverter _deviceResponseConverter;
		private readonly ISyncDeviceCommandSender _syncDeviceCommandSender;
		private readonly IDeviceChipIdFormatter _deviceChipIdFormatter;
		private readonly INetworkConnVerifier _networkConnVerifier;
		private readonly IOfflineModeModel _offlineModeModel;
		/// <summary>
		/// Backing field for CurrentSyncStep; assign through the property so that the
		/// IsSyncInProgress and CurrentSyncStatus notifications are raised.
		/// </summary>
		private SyncSteps _currentSyncStep;

		public FileInfoSyncModel(
			IFileInfoModel fileInfoModel,
			ISyncWebServiceModel syncWebServiceModel,
			ISyncDeviceStateTracker deviceStateTracker,
			IDeviceFileLocalCacheModel deviceFileLocalCacheModel,
			IFileInfoMerger fileInfoMerger,
			IDeviceFileRightsModel deviceFileRightsModel,
			IDispatcherWrapper dispatcherWrapper,
			IDeviceGetFilesResponseConverter deviceResponseConverter,
			ISyncErrorCollector syncErrorCollector,
			ISimpleDelegateHolder delegateHolder,
			ISyncDeviceCommandSender syncDeviceCommandSender,
			IDeviceChipIdFormatter deviceChipIdFormatter,
			INetworkConnVerifier networkConnVerifier,
			IOfflineModeModel offlineModeModel)
			: base(deviceStateTracker, delegateHolder, syncErrorCollector)
		{
			_fileInfoModel = fileInfoModel;
			_syncWebServiceModel = syncWebServiceModel;
			_deviceFileLocalCacheModel = deviceFileLocalCacheModel;
			_fileInfoMerger = fileInfoMerger;
			_deviceFileRightsModel = deviceFileRightsModel;
			_dispatcherWrapper = dispatcherWrapper;
			_deviceResponseConverter = deviceResponseConverter;
			_syncDeviceCommandSender = syncDeviceCommandSender;
			_deviceChipIdFormatter = deviceChipIdFormatter;
			_networkConnVerifier = networkConnVerifier;
			_offlineModeModel = offlineModeModel;
		}

		/// <summary>
		/// Set once per BeginSync and read again by UnlockScreenForDeviceSync and
		/// EndRequestDeviceFiles to choose the next step, so it must stay unchanged for the whole
		/// run.
		/// </summary>
		private FileInfoSyncTypes FileInfoSyncType { get; set; }

		public void BeginSync(FileInfoSyncTypes fileInfoSyncType, Action syncEndAction)
		{
			FileInfoSyncType = fileInfoSyncType;
			// The start delegate picks the first step: both full-sync types skip all online work
			// when working offline and go straight to the device part, while both device-only
			// types send GetFiles without any screen unlock.
			BeginSync(syncEndAction, delegate
			{
				switch (FileInfoSyncType)
				{
					case FileInfoSyncTypes.FullFileInfoSync:
					case FileInfoSyncTypes.FileInfoSyncDuringFullSync:

						if (_offlineModeModel.IsWorkingOffline)
						{
							UnlockScreenForDeviceSync();
						}
						else
						{
							BeginVerifyConnection();
						}
						break;
					case FileInfoSyncTypes.DeviceFileIdSyncOnly:
					case FileInfoSyncTypes.DeviceFileInfoSyncOnly:
						BeginDeviceInfoSync();
						break;
					default:
						// Any FileInfoSyncTypes value not listed above is rejected here.
						throw new ArgumentOutOfRangeException();
				}
			});
		}

		private void BeginVerifyConnection()
		{
			Log.Info("--------- Starting FILE INFO SYNC ---------");
			CurrentSyncStep = SyncSteps.VerifyNetworkConnection;
			// BeginFullFileInfoSync is handed over as the continuation that runs once the
			// connection check is done.
			_networkConnVerifier.VerifyConnectionAndThen(BeginFullFileInfoSync);
		}

		private void BeginFullFileInfoSync()
		{
			CurrentSyncStep = SyncSteps.GetOnlineFileInfo;

			try
			{
				// An exception while formatting the chip ID or opening the session is caught
				// below, and the sync carries on with the device part, so an online failure does
				// not stop the device sync.
				var chipIdString = _deviceChipIdFormatter.FormatChipId(SyncDeviceChipId);

				_syncWebServiceModel.BeginOpenSession(SyncDeviceId,
					chipIdString,
					EndEnsureSessionIsOpenFor);
			}
            catch (Exception ex)
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Error starting to open session:{0}{1}", Environment.NewLine, ex);
                }

                UnlockScreenForDeviceSync();
            }
		}

		private void BeginDeviceInfoSync()
		{
			Log.Info("--------- Starting DEVICE FILE INFO SYNC ---------");
			BeginGetDeviceFileInfo();
		}

		/// <summary>
		/// A false result skips the online file list but still continues with the device part
		/// through UnlockScreenForDeviceSync.
		/// </summary>
		private void EndEnsureSessionIsOpenFor(bool result)
		{
			if (!result)
			{
				UnlockScreenForDeviceSync();
				return;
			}

			CurrentSyncStep = SyncSteps.GetOnlineFileInfo;
			_syncWebServiceModel.BeginGetAvailableFiles(SyncDeviceId,
														EndRequestOnlineFiles);
		}

		private void EndRequestOnlineFiles(bool result, FileInfo[] files)
		{
			if (!result)
			{
				UnlockScreenForDeviceSync();
				return;
			}

			// The raw service result is stored first and then read back from the model, so logging
			// and the rights update use the model's stored list.
			_fileInfoModel.SetOnlineFiles(SyncDeviceId, files);
			var onlineFiles = _fileInfoModel.GetOnlineFiles(SyncDeviceId);

			if (IsLogDebugEnabled)
			{
				LogFileInfoList("Found the following online files for device", onlineFiles.ToList(), false, false);
			}

			// Authorized IDs are replaced by the online list here; EndRequestDeviceFiles later
			// adds the device's own file IDs on top of them.
			_deviceFileRightsModel.ReplaceAuthorizedFileIds(SyncDeviceId, onlineFiles);

			UnlockScreenForDeviceSync();
		}

		/// <summary>
		/// During a full sync the screen unlock is skipped and GetFiles is sent directly. Every
		/// other type checks CanContinueSync, then unlocks the screen with BeginGetDeviceFileInfo
		/// as the continuation.
		/// </summary>
		private void UnlockScreenForDeviceSync()
		{
			if (FileInfoSyncType == FileInfoSyncTypes.FileInfoSyncDuringFullSync)
			{
				BeginGetDeviceFileInfo();
				return;
			}
			
            if (!CanContinueSync())
		    {
		        return;
		    }

			CurrentSyncStep = SyncSteps.UnlockDeviceScreen;
			CheckCommandSent(_syncDeviceCommandSender.BeginUnlockScreenForDeviceSync(SyncDeviceId, 
				BeginGetDeviceFileInfo));
		}

		private void BeginGetDeviceFileInfo()
		{
			if (!CanContinueSync())
			{
				return;
			}

			CurrentSyncStep = SyncSteps.GetDeviceFileInfo;

			CheckCommandSent(_syncDeviceCommandSender.SendCommandNamed(SyncDeviceId, 
				GetFilesCommandName, 
				EndRequestDeviceFiles));

		}

		/// <summary>
		/// A null response ends the sync with a device command error recorded. A failed response
		/// does the same, with the command name and error code.
		/// </summary>
		private void EndRequestDeviceFiles(IXRDeviceCommandResponseWrapper response)
		{
			if (response == null)
			{
				if (IsLogErrorEnabled)
				{
					Log.Error("Null command response received (can happen at device departure).");
				}

				_syncErrorCollector.AddDeviceCommandError();
				EndSync();

				return;
			}

			if (!response.IsSuccess)
			{
				var command = response.Command;

				if (IsLogErrorEnabled)
				{
					Log.ErrorFormat("Command [{0}] finished with error code [{1}].",
									command.Name, response.ErrorCodeString);
				}

				_syncErrorCollector.AddDeviceCommandError(command.Name, response.ErrorCodeString);
				EndSync();

				return;
			}

			// The converted device list is stored in the file-info model and then read back for
			// the authorized-ID update.
			var deviceFileItems = _deviceResponseConverter.ConvertResponse(response);
			_fileInfoModel.SetDeviceFiles(SyncDeviceId, deviceFileItems);

			if (IsLogDebugEnabled)
			{
				LogFileInfoList("Found the following files on the device", deviceFileItems, false, true);
			}

            _deviceFileRightsModel.AddAuthorizedFileIds(SyncDeviceId, _fileInfoModel.GetDeviceFiles(SyncDeviceId));

			// The completion differs by type. Full syncs reload the local cache and then merge;
			// DeviceFileIdSyncOnly only refreshes the available device file IDs;
			// DeviceFileInfoSyncOnly merges without reloading the cache.
			switch (FileInfoSyncType)
			{
				case FileInfoSyncTypes.FullFileInfoSync:
				case FileInfoSyncTypes.FileInfoSyncDuringFullSync:
					GetLocalCachedFileInfo();
					break;
				case FileInfoSyncTypes.DeviceFileIdSyncOnly:
					UpdateSyncAvailableDeviceFileIds();
					break;
				case FileInfoSyncTypes.DeviceFileInfoSyncOnly:
					MergeFileInfoIntoSingleList();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void GetLocalCachedFileInfo()
		{
			CurrentSyncStep = SyncSteps.GetLocalCachedFileInfo;

			UpdateLocalCachedFilesList(SyncDeviceId);

			MergeFileInfoIntoSingleList();
		}

		/// <summary>
		/// Loads the locally cached files authorized for deviceId and stores them in the file-info
		/// model as the local cached list for the device being synced.
		/// </summary>
		public void UpdateLocalCachedFilesList(string deviceId)
		{
            var localCachedFiles = _deviceFileLocalCacheModel.LoadLocalCachedFilesAuthorizedFor(deviceId);

            if (IsLogDebugEnabled)
            {
                LogFileInfoList("Found the following locally cached files authorized for device", localCachedFiles.ToList(), false, false);
            }

            _fileInfoModel.SetLocalCachedFiles(SyncDeviceId, localCachedFiles);
		}

		/// <summary>
		/// Asks the merger for the sync-available files of the device, stores the result in the
		/// file-info model and ends the sync.
		/// </summary>
		private void MergeFileInfoIntoSingleList()
		{
			CurrentSyncStep = SyncSteps.MergeFileInfo;

			var syncAvailableFiles = _fileInfoMerger.GetSyncAvailableFilesForDevice(SyncDeviceId);

			_fileInfoModel.SetSyncAvailableFiles(SyncDeviceId, syncAvailableFiles);

			EndSync();
		}

		private void UpdateSyncAvailableDeviceFileIds()
		{
			CurrentSyncStep = SyncSteps.MergeFileInfo;

			_fileInfoMerger.UpdateSyncAvailableDeviceFileIds(SyncDeviceId);

			EndSync();
		}

		protected override void EndSync()
		{
			// The result is FinishedWithError whenever the error collector holds any error,
			// including device command errors added before EndSync was called.
			LastSyncResult = _syncErrorCollector.HasErrors ? SyncResults.FinishedWithError : SyncResults.FinishedWithSuccess;

			if (IsLogInfoEnabled)
			{
				Log.InfoFormat("--------- Ending FILE INFO SYNC with status of [{0}] ---------", LastSyncResult);
			}

			// Resetting to NotStarted makes IsSyncInProgress false, which raises the
			// IsSyncInProgress change notification.
			CurrentSyncStep = SyncSteps.NotStarted;

			// The end action is popped, so it is taken only once, and is then run through the
			// dispatcher wrapper.
			var syncEndAction = PopSyncEndAction();

			_dispatcherWrapper.SafeDispatch(syncEndAction);
		}

		private SyncSteps CurrentSyncStep
		{
			get
			{
				return _currentSyncStep;
			}
			set
			{
				// The old in-progress flag is captured before the assignment. For example, going
				// from NotStarted to VerifyNetworkConnection flips the flag from false to true, so
				// both notifications fire. Going from GetOnlineFileInfo to GetDeviceFileInfo
				// leaves the flag true, so only CurrentSyncStatus fires.
				var wasSyncInProgress = IsSyncInProgress;
				_currentSyncStep = value;
				NotifySyncStatusChanged(wasSyncInProgress != IsSyncInProgress);
			}
		}

		private void NotifySyncStatusChanged(bool isSyncInProgressChanged)
		{
			if (isSyncInProgressChanged)
			{
				NotifyPropertyChanged("IsSyncInProgress");
			}

			NotifyPropertyChanged("CurrentSyncStatus");
		}

		public override bool IsSyncInProgress
		{
			get
			{
				return CurrentSyncStep != SyncSteps.NotStarted;
			}
		}

		public override string CurrentSyncStatus
		{
			get
			{
				// Maps steps to three progress texts (online, device, processing); it returns null
				// when idle and throws for an unlisted step.
				switch (CurrentSyncStep)
				{
					case SyncSteps.NotStarted:
						return null;
					case SyncSteps.VerifyNetworkConnection:
                    case SyncSteps.CheckOnlineSession:
                    case SyncSteps.GetOnlineFileInfo:
						return Resources.SyncModel_OnlineCommProgress;
					case SyncSteps.UnlockDeviceScreen:
					case SyncSteps.GetDeviceFileInfo:
						return Resources.FileInfoSyncModel_DeviceCommProgress;
					case SyncSteps.GetLocalCachedFileInfo:
					case SyncSteps.MergeFileInfo:
						return Resources.FileInfoSyncModel_ProcessingProgress;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Passes straight through to the merger for the given device.
		/// </summary>
		public void UpdateNextSyncActionBasedOnLocalCache(string deviceId)
		{
			_fileInfoMerger.UpdateNextSyncActionBasedOnLocalCache(deviceId);
		}

		private enum SyncSteps
		{
			NotStarted,
			VerifyNetworkConnection,
			CheckOnlineSession,
			GetOnlineFileInfo,
			UnlockDeviceScreen,
			GetDeviceFileInfo,
			GetLocalCachedFileInfo,
			MergeFileInfo
		}
	}
}
