/*
 * Drives a one-file-at-a-time update of files on a device, where each file is uploaded, deleted,
 * or deleted and then uploaded again according to its NextSyncAction. Control moves through device
 * callbacks rather than a loop: ProcessNextSyncFile advances the inherited file enumerator,
 * ProcessCurrentSyncFile picks the command, and the command's response handler updates the file
 * and calls ProcessNextSyncFile again, sometimes after a device reboot. The enumerator's Current
 * file is the state every step reads, so only one command is outstanding at a time. When the
 * enumerator runs out, the status is cleared and EndUpdate finishes the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
	/// <summary>
	/// View model for updating a list of files on the device.
	/// </summary>
	[InjectedSingleton]
	public class SyncDeviceFileUpdateModel : BaseSyncDeviceFileUpdateModel, ISyncDeviceFileUpdateModel
	{
		#region Data members

		/// <summary>
		/// Device command name for file uploads.
		/// </summary>
		public const string UploadCommandName = "Upload";
		
		/// <summary>
		/// Device command name for file deletes.
		/// </summary>
		public const string DeleteCommandName = "DeleteFile";

		private readonly IDeviceFactory _deviceFactory;
		private readonly ISyncFileDataCompressor _syncFileDataCompressor;
		private readonly ISyncCommandTimeoutCalculator _syncCommandTimeoutCalculator;
		/// <summary>
		/// Lazily created by LastFilesUpdated; holds each file the enumerator has moved past in the
		/// current run.
		/// </summary>
		private List<FileInfoItem> _lastFilesUpdated;

		#endregion

		#region Construction and initialization

		/// <summary>
		/// Constructor for dependency injection.
		/// </summary>
		public SyncDeviceFileUpdateModel(ISimpleDelegateHolder delegateHolder, IDeviceFactory deviceFactory,
			ISyncDeviceStateTracker deviceStateTracker, ISyncErrorCollector syncErrorCollector, ISyncFileDataCompressor syncFileDataCompressor,
			ISyncCommandTimeoutCalculator syncCommandTimeoutCalculator)
			: base(delegateHolder, deviceStateTracker, syncErrorCollector)
		{
			_deviceFactory = deviceFactory;
			_syncFileDataCompressor = syncFileDataCompressor;
			_syncCommandTimeoutCalculator = syncCommandTimeoutCalculator;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Uploads the given file to the active device.
		/// </summary>
		public void UploadFileToActiveDevice(FileInfoItem fileInfo, Action updateEndAction)
		{
			// Runs before BeginFileUpdates so the error collector is reset for the file upload
			// group before any command for this file is sent.
			_syncErrorCollector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.FileUpload);

			// The single file is wrapped in a one-item list, so the same per-file sequence used
			// for many files runs once and then ends through EndUpdate.
			BeginFileUpdates(_syncDeviceStateTracker.ActiveDeviceId, new List<FileInfoItem> {fileInfo}, updateEndAction);
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Clears saved files and processes the 1st sync data file.
		/// </summary>
		protected override void OnBeginFileUpdates()
		{
			// Cleared before the first file is processed so the list reflects only the run now
			// starting.
			LastFilesUpdated.Clear();
			ProcessNextSyncFile();
		}

		/// <summary>
		/// Files that were updated in the last sync update operation.
		/// </summary>
		public List<FileInfoItem> LastFilesUpdated
		{
			// Created on first access, so callers never get null, even before any run.
			get { return _lastFilesUpdated ?? (_lastFilesUpdated = new List<FileInfoItem>()); }
		}

		#endregion

		#region Sync - file upload/delete

		/// <summary>
		/// Each call first records the file just finished, then advances; it is both the start of a
		/// run and the continuation after every response, skipped file or reboot. Example with
		/// files A and B: after A's response handler calls back here, A is recorded and B is
		/// started; after B's, B is recorded, MoveNext returns false and the update ends.
		/// </summary>
		private void ProcessNextSyncFile()
		{
			UpdateFileAfterSyncActionAndReboot();

			if (_fileInfoEnumerator.MoveNext())
			{
				ProcessCurrentSyncFile();
			}
			else
			{
				// Cleared so no per-file uploading or deleting status text remains after the last
				// file.
				CurrentSyncStatus = null;
				if (IsLogDebugEnabled) Log.Debug("All files updated.");
				EndUpdate();
			}
		}

		/// <summary>
		/// Chooses the device command for the current file. Upload actions either upload, or first
		/// delete with a callback that clears RequiresDeleteBeforeUpload and calls this method
		/// again, so the second pass uploads. Delete actions delete and then move on to the next
		/// file. Any other action, such as NoAction, throws.
		/// </summary>
		private void ProcessCurrentSyncFile()
		{
			FileInfoItem fileInfo = _fileInfoEnumerator.Current;

			switch (fileInfo.NextSyncAction)
			{
				case FileSyncActions.SyncFromOnlineToLocalCacheAndDevice:
				case FileSyncActions.SyncFromLocalCacheToDevice:
					if (fileInfo.RequiresDeleteBeforeUpload)
						{
							if (IsLogInfoEnabled) Log.InfoFormat("File [{0}] must be deleted from the device before it can be uploaded.", fileInfo);
							// Passing false keeps the enumerator on this file after the delete, so
							// the file can be uploaded next.
							BeginFileDelete(fileInfo, false);
						}
						else
				{
						BeginFileUpload(fileInfo);
				}
					break;

				case FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice:
				case FileSyncActions.DeleteFromDevice:
					// Passing true sends the delete's response through the normal completion path
					// and then on to the next file.
					BeginFileDelete(fileInfo, true);
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only RebootAfterUpload is reset, to NoReboot, once the file is done, so the reboot check
		/// does not fire again for this file unless the flag is set anew;
		/// RebootAfterFirstUploadStep is left as it is. The file is added to LastFilesUpdated
		/// whether its command succeeded, failed or was skipped.
		/// </summary>
		private void UpdateFileAfterSyncActionAndReboot()
		{
			FileInfoItem lastFile = _fileInfoEnumerator.Current;
			if (lastFile != null)
			{
				if (lastFile.NextSyncRebootAction == FileSyncRebootActions.RebootAfterUpload)
				{
					lastFile.NextSyncRebootAction = FileSyncRebootActions.NoReboot;
				}
				LastFilesUpdated.Add(lastFile);
			}
		}

		private void BeginFileUpload(FileInfoItem fileInfo)
		{
			if (IsLogInfoEnabled) Log.InfoFormat("Uploading file [{0}] to device ...", fileInfo);

			CurrentSyncStatus = String.Format(Resources.SyncDeviceFileUpdateModel_UploadingFile, fileInfo.NameAndVersion);

			// The four attributes below are always set; the optional ones after them are sent only
			// when non-empty.
			using (IXRDeviceCommandWrapper command = _deviceFactory.CreateCommandWrapper(UploadCommandName))
			{
				SetCommandAttribute(command, "FileID", fileInfo.ObjectId);
				SetCommandAttribute(command, "FileType", fileInfo.FileType.ToString());
				SetCommandAttribute(command, "Description", fileInfo.Name);
				SetCommandAttribute(command, "ByteLength", fileInfo.ByteLength.ToString());

				if (!String.IsNullOrEmpty(fileInfo.SKU))
				{
					SetCommandAttribute(command, "SKU", fileInfo.SKU);
				}

				if (!String.IsNullOrEmpty(fileInfo.VersionDescription))
				{
					SetCommandAttribute(command, "VersionString", fileInfo.VersionDescription);
				}

				if (!String.IsNullOrEmpty(fileInfo.VersionDate))
				{
					SetCommandAttribute(command, "VersionDate", fileInfo.VersionDate);
				}

				if (!String.IsNullOrEmpty(fileInfo.FileUrl))
				{
					SetCommandAttribute(command, "FileURL", fileInfo.FileUrl);
				}

				string dataWrapperFilePath;
				// For a compressed file the data comes from an uncompressed temp copy, and
				// dataWrapperFilePath names whichever file was read; a null wrapper means the file
				// could not be read or uncompressed.
				using (IXRDataWrapper data = CreateDataWrapper(fileInfo, out dataWrapperFilePath))
				{
					if (data == null)
					{
						if (IsLogErrorEnabled) Log.ErrorFormat("Unable to read data for file [{0}], skipping its upload.", fileInfo);
						// The file is skipped rather than ending the run: the error is recorded
						// and processing continues synchronously with the next file, which still
						// records this file in LastFilesUpdated because it is still Current.
						_syncErrorCollector.AddDeviceSendingFileError(fileInfo.Name);
						ProcessNextSyncFile();
						return;
					}

					command.Data = data;
				}

				// The timeout is computed from the path the data was read from, so for a
				// compressed file the calculator receives the uncompressed temp file's path.
				int timeoutMs = _syncCommandTimeoutCalculator.GetTimeoutMsForFileUpload(dataWrapperFilePath);
				// The response goes to CheckCommandResponseAndProcessReboot, which updates the
				// file, deletes any temp file, and then continues or reboots.
				_syncDeviceStateTracker.SendCommandToDevice(_updateDeviceId, command, CheckCommandResponseAndProcessReboot, timeoutMs);
			}
		}

		/// <summary>
		/// Returns a data wrapper over the file's local data, uncompressing first when IsCompressed
		/// is set. If uncompressing fails, null is returned and the out path still holds
		/// LocalDataFilePath.
		/// </summary>
		private IXRDataWrapper CreateDataWrapper(FileInfoItem fileInfo, out string dataWrapperFilePath)
		{
			dataWrapperFilePath = fileInfo.LocalDataFilePath;

			if (fileInfo.IsCompressed)
			{
				// determine data byte length
				if (!_syncFileDataCompressor.UncompressToTempDataFile(fileInfo))
					return null;

				// read data wrapper from temp file
				dataWrapperFilePath = fileInfo.LocalDataTempFilePath;
			}

			return _deviceFactory.CreateData(dataWrapperFilePath);
		}

		/// <summary>
		/// moveToNextFileAfterDelete selects the response handler: true for a plain delete, which
		/// completes the file and moves on; false for a delete before upload, whose handler runs
		/// this file again so the upload follows.
		/// </summary>
		private void BeginFileDelete(FileInfoItem fileInfo, bool moveToNextFileAfterDelete)
		{
			// Without a device file ID no delete can be sent; CheckFileHasDeviceFileId has already
			// moved processing on, so this method only returns.
			if (!CheckFileHasDeviceFileId(fileInfo, moveToNextFileAfterDelete))
				{
					return;
				}
			
			if (IsLogInfoEnabled) Log.InfoFormat("Deleting file [{0}] from device ...", fileInfo);

			CurrentSyncStatus = String.Format(Resources.SyncDeviceFileUpdateModel_DeletingFile, fileInfo.NameAndVersion);

			using (IXRDeviceCommandWrapper command = _deviceFactory.CreateCommandWrapper(DeleteCommandName))
			{
				SetCommandAttribute(command, "FileID", fileInfo.ObjectId);
				SetCommandAttribute(command, "DeviceFileID", fileInfo.DeviceFileId);
				SetCommandAttribute(command, "Description", fileInfo.Name);

				Action<IXRDeviceCommandResponseWrapper> endAction = (moveToNextFileAfterDelete)
					? (Action<IXRDeviceCommandResponseWrapper>) CheckCommandResponseAndProcessReboot
					: CheckDeleteCommandResponseAndUploadFile;

				_syncDeviceStateTracker.SendCommandToDevice(_updateDeviceId, command, endAction);
			}
		}

		/// <summary>
		/// Returns true when DeviceFileId is set. Otherwise it continues processing itself before
		/// returning false: a plain delete skips to the next file, while a delete before upload
		/// clears RequiresDeleteBeforeUpload and runs the current file again, which then takes the
		/// upload branch directly. Clearing the flag first keeps that second run from coming back
		/// here in a loop.
		/// </summary>
		private bool CheckFileHasDeviceFileId(FileInfoItem fileInfo, bool moveToNextFileAfterDelete)
		{
			if (String.IsNullOrEmpty(fileInfo.DeviceFileId))
			{
				if (IsLogErrorEnabled) Log.ErrorFormat("Cannot delete file [{0}] because it does not have a device file ID.", fileInfo);
				if (moveToNextFileAfterDelete)
				{
					ProcessNextSyncFile();
				}
				else
				{
					fileInfo.RequiresDeleteBeforeUpload = false;
					ProcessCurrentSyncFile();
			}
			return false;
		}

			return true;
		}

		/// <summary>
		/// Completion handler for uploads and plain deletes. File state is updated before
		/// CanContinueUpdate is checked, so NextSyncAction becomes NoAction and any temp file is
		/// removed even when the run stops here. A RebootAfterUpload file reboots the device and
		/// continues from the reboot callback; NoReboot and RebootAfterFirstUploadStep go straight
		/// to the next file.
		/// </summary>
		private void CheckCommandResponseAndProcessReboot(IXRDeviceCommandResponseWrapper response)
		{
			FileInfoItem lastFileInfo = _fileInfoEnumerator.Current;

			UpdateFileAfterSyncAction(lastFileInfo, response);
			if (!CanContinueUpdate(response, lastFileInfo)) return;

			switch (lastFileInfo.NextSyncRebootAction)
			{
				case FileSyncRebootActions.RebootAfterUpload:
					CurrentSyncStatus = Resources.SyncModel_RebootingDevice;

					// Set before the reboot is requested and cleared first in the reboot callback,
					// so it is true from here until that callback runs.
					IsProcessingDeviceReboot = true;

					if (IsLogInfoEnabled) Log.InfoFormat("Rebooting device because updating file [{0}] requires it.", lastFileInfo.Name);
					_syncDeviceStateTracker.RebootDevice(_updateDeviceId, CheckRebootResponseAndProcessNextAction);
					break;

				case FileSyncRebootActions.NoReboot:
				case FileSyncRebootActions.RebootAfterFirstUploadStep:
					ProcessNextSyncFile();
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Continues with the next file only if the reboot response allows it; that next call
		/// records the rebooted file and resets its RebootAfterUpload to NoReboot.
		/// </summary>
		private void CheckRebootResponseAndProcessNextAction(IXRDeviceCommandResponseWrapper response)
		{
			IsProcessingDeviceReboot = false;

			FileInfoItem lastFileInfo = _fileInfoEnumerator.Current;
			if (CanContinueUpdate(response, lastFileInfo))
			{
				ProcessNextSyncFile();
			}
		}

		/// <summary>
		/// Applies the outcome of the finished command to the file. On success IsOnDevice follows
		/// the action: a successful SyncFromLocalCacheToDevice gives true and DeleteFromDevice
		/// gives false. A failed or null response leaves IsOnDevice alone and clears
		/// RequiresEnablingAfterSync. NextSyncAction is set to NoAction last because the switch
		/// above reads the value it replaces.
		/// </summary>
		private void UpdateFileAfterSyncAction(FileInfoItem lastFileInfo, IXRDeviceCommandResponseWrapper response)
		{
			if (lastFileInfo.NextSyncActionVerb == FileSyncActionVerbs.Upload)
			{
				// delete any temp file, whether the upload was successful or not
				_syncFileDataCompressor.DeleteTempDataFile(lastFileInfo);
			}

			bool isSuccessfulResponse = (response != null && response.IsSuccess);

			if (isSuccessfulResponse)
			{
				bool isOnDeviceAfterAction;
				switch (lastFileInfo.NextSyncAction)
				{
					case FileSyncActions.SyncFromOnlineToLocalCacheAndDevice:
					case FileSyncActions.SyncFromLocalCacheToDevice:
						isOnDeviceAfterAction = true;
						break;

					case FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice:
					case FileSyncActions.DeleteFromDevice:
						isOnDeviceAfterAction = false;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}

				lastFileInfo.IsOnDevice = isOnDeviceAfterAction;
			}
			else
			{
				// reset device enable state
				lastFileInfo.RequiresEnablingAfterSync = false;
			}

			lastFileInfo.NextSyncAction = FileSyncActions.NoAction;
		}

		/// <summary>
		/// Gets whether a device reboot is being processed in the sync file update.
		/// </summary>
		public bool IsProcessingDeviceReboot { get; private set; }

		/// <summary>
		/// Handler for a delete before upload: after the state update and the continue check, the
		/// same file goes through ProcessCurrentSyncFile again. NextSyncAction is not reset here,
		/// so the upload branch is still chosen, now without the delete.
		/// </summary>
		private void CheckDeleteCommandResponseAndUploadFile(IXRDeviceCommandResponseWrapper response)
		{
			FileInfoItem lastFileInfo = _fileInfoEnumerator.Current;
			UpdateFileAfterDeleteBeforeUpload(lastFileInfo, response);
			if (!CanContinueUpdate(response, lastFileInfo)) return;

			// process current file again to add it to the device after being deleted
			ProcessCurrentSyncFile();
		}

		/// <summary>
		/// RequiresDeleteBeforeUpload is cleared even on failure, so the next pass never loops back
		/// into another delete; IsOnDevice becomes false only on success.
		/// </summary>
		private static void UpdateFileAfterDeleteBeforeUpload(FileInfoItem lastFileInfo, IXRDeviceCommandResponseWrapper response)
		{
			bool isSuccessfulResponse = (response != null && response.IsSuccess);

			if (isSuccessfulResponse)
			{
				lastFileInfo.IsOnDevice = false;
			}

			lastFileInfo.RequiresDeleteBeforeUpload = false;
		}

		#endregion
	}
}
