/*
 * Builds, for one device, a single merged list of file entries from the files on the device, in
 * the local cache and online, then decides each entry's next sync step and whether the device must
 * reboot afterwards. GetSyncAvailableFilesForDevice runs a fixed chain of steps over that list:
 * merge, selection from device options, version-based default action, field refresh from the
 * source that action reads, overrides, reboot actions, fan-deck flags, sorting and reboot
 * trimming. The other public methods adjust entries already held by the file info model after
 * options, cache or device contents change. The merger holds only the injected models and changes
 * entries in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.ColorObjects;
using FileTypes = WelroLio.Capsure.SyncWebService.FileTypes;

namespace WelroLio.Capsure.Core.Sync
{
	[InjectedSingleton]
	public class FileInfoMerger : IFileInfoMerger
	{
		/// <summary>
		/// Log level flags below are read once when the type is initialised, so a later change to
		/// the log configuration is not seen by these checks.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
		private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
		private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

		private readonly IFileInfoModel _fileInfoModel;
		private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
		private readonly IVersionComparer _versionComparer;
		private readonly IFileInfoSorter _fileInfoSorter;

		public FileInfoMerger(IFileInfoModel fileInfoModel, IDeviceSyncOptionsModel deviceSyncOptionsModel, IVersionComparer versionComparer, IFileInfoSorter fileInfoSorter)
		{
			_fileInfoModel = fileInfoModel;
			_deviceSyncOptionsModel = deviceSyncOptionsModel;
			_versionComparer = versionComparer;
			_fileInfoSorter = fileInfoSorter;
		}

		/// <summary>
		/// The step order matters. SetMergedFileLatestInfo switches on the action chosen by
		/// SetDefaultNextSyncAction and copies RequiresPurchase, which SetFinalNextSyncAction then
		/// reads. SetFinalNextSyncAction must also run before SetDefaultNextSyncRebootAction,
		/// because it sets unsupported types to NoAction and the reboot step throws for such types.
		/// RemoveUnnecessaryRebootStep depends on the order produced by SortForSyncProcess.
		/// </summary>
		public List<FileInfoItem> GetSyncAvailableFilesForDevice(string deviceId)
		{
			var syncAvailableFiles = new List<FileInfoItem>();
			CreateSingleFileList(_fileInfoModel, deviceId, syncAvailableFiles);
			SetIsSelectedForDeviceSyncFromOptions(deviceId, syncAvailableFiles);
			SetDefaultNextSyncAction(syncAvailableFiles);
			SetMergedFileLatestInfo(syncAvailableFiles);
			SetFinalNextSyncAction(deviceId, syncAvailableFiles);
			SetDefaultNextSyncRebootAction(syncAvailableFiles);
			SetRequirementFlags(syncAvailableFiles);
			_fileInfoSorter.SortForSyncProcess(syncAvailableFiles);
			RemoveUnnecessaryRebootStep(syncAvailableFiles);
			return syncAvailableFiles;
		}

		/// <summary>
		/// Sources are merged in order device, local cache, online, so a later source overwrites
		/// Name and adds its own flags and paths on an entry made by an earlier one. Each lookup
		/// also scans entries added from the same source, so two cached files with one ObjectId end
		/// up in one entry.
		/// </summary>
		private static void CreateSingleFileList(IFileInfoModel fileInfoModel, string deviceId, ICollection<FileInfoItem> syncAvailableList)
		{
			// Add on-device files to the list
			var deviceFiles = fileInfoModel.GetDeviceFiles(deviceId);
			for (var i = 0; i < deviceFiles.Count; i++)
			{
				var deviceFile = deviceFiles[i];

				// The entry is built from a clone, while the device item itself is kept in
				// DeviceFileInfo so later steps can still read the device's own fields.
				var syncAvailableFile = deviceFile.Clone();
				syncAvailableFile.IsOnDevice = true;
				syncAvailableFile.DeviceFileInfo = deviceFile;

				syncAvailableList.Add(syncAvailableFile);
			}

			// Add local-cache files to the list
			var localCachedFiles = fileInfoModel.GetLocalCachedFiles(deviceId);
			for (var i = 0; i < localCachedFiles.Count; i++)
			{
				var localCachedFile = localCachedFiles[i];

				// Search for existing match
				var syncAvailableFile = syncAvailableList.FirstOrDefault(x => FindMatchingFile(x, localCachedFile));
				if (syncAvailableFile != null)
				{
					syncAvailableFile.Name = localCachedFile.Name;
					syncAvailableFile.IsInLocalCache = true;
					syncAvailableFile.LocalDataFilePath = localCachedFile.LocalDataFilePath;
					syncAvailableFile.LocalMetadataFilePath = localCachedFile.LocalMetadataFilePath;
					syncAvailableFile.BytesReceivedLength = localCachedFile.BytesReceivedLength;
					syncAvailableFile.LocalCachedFileInfo = localCachedFile;
				}
				else
				{
					var newSyncAvailableFile = localCachedFile.Clone();
					newSyncAvailableFile.LocalCachedFileInfo = localCachedFile;
					newSyncAvailableFile.IsInLocalCache = true;

					syncAvailableList.Add(newSyncAvailableFile);
				}
			}

			// Add online files to the list
			var onlineFiles = fileInfoModel.GetOnlineFiles(deviceId);
			{
				for (var i = 0; i < onlineFiles.Count; i++)
				{
					var onlineFile = onlineFiles[i];

					// Search for existing match
					var syncAvailableFile = syncAvailableList.FirstOrDefault(x => FindMatchingFile(x, onlineFile));
					if (syncAvailableFile != null)
					{
						syncAvailableFile.Name = onlineFile.Name;
						syncAvailableFile.OnlineFileInfo = onlineFile;
						syncAvailableFile.IsOnline = true;
						syncAvailableFile.FileUrl = onlineFile.FileUrl;
						syncAvailableFile.OnlineCachedResponseObject = onlineFile.OnlineCachedResponseObject;
					}
					else
					{
						var newSyncAvailableFile = onlineFile.Clone();
						newSyncAvailableFile.OnlineFileInfo = onlineFile;
						newSyncAvailableFile.IsOnline = true;

						syncAvailableList.Add(newSyncAvailableFile);
					}
				}
			}
		}

		/// <summary>
		/// Matches by ObjectId, or, when the item to compare is a bootloader or firmware, by file
		/// type alone. For example, an entry holding device firmware with ID "A" and an online
		/// firmware with ID "B" match, and the entry's ID becomes "B". Only the first argument is
		/// changed.
		/// </summary>
		private static bool FindMatchingFile(FileInfoItem syncAvailableFile, FileInfoItem fileToCompare)
		{
			var foundMatch = syncAvailableFile.ObjectId == fileToCompare.ObjectId;

			// Try matching bootloader and firmware file types in case their IDs do not match
			if (!foundMatch)
			{
				var fileToCompareFileType = fileToCompare.FileType;
				// Only the type of the second argument is checked, so which item is passed first
				// decides whether type matching applies.
				if (fileToCompareFileType == FileTypes.Bootloader || fileToCompareFileType == FileTypes.Firmware)
				{
					foundMatch = syncAvailableFile.FileType == fileToCompareFileType;
					if (foundMatch)
					{
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Updating ID of file [{0}] from [{1}] to [{2}] because they were matched by file type.", syncAvailableFile, syncAvailableFile.ObjectId, fileToCompare.ObjectId);
						}

						// Use the new ID of the file
						syncAvailableFile.ObjectId = fileToCompare.ObjectId;
					}
				}
			}

			return foundMatch;
		}

		/// <summary>
		/// Decision per entry: if online is newer than the device, the file goes online to cache
		/// and device unless the cache already has the online version, in which case it goes from
		/// cache to device. Otherwise it goes from cache to device only if the cache is newer than
		/// the device, else NoAction.
		/// </summary>
		private void SetDefaultNextSyncAction(IEnumerable<FileInfoItem> syncAvailableFiles)
		{
			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				// Get local versions
				var onlineVersionDescription = syncAvailableFile.OnlineVersionDescription;
				var localCachedVersionDescription = syncAvailableFile.LocalCachedVersionDescription;
				var deviceVersionDescription = syncAvailableFile.DeviceVersionDescription;

				// Handle connected file state
				if (_versionComparer.IsVersionNewer(deviceVersionDescription, onlineVersionDescription))
				{
					// Online version is newer than the device, but the cache may be up to date already
					syncAvailableFile.NextSyncAction = _versionComparer.IsVersionNewer(localCachedVersionDescription, onlineVersionDescription) ? FileSyncActions.SyncFromOnlineToLocalCacheAndDevice : FileSyncActions.SyncFromLocalCacheToDevice;
				}
				else
				{
					// No action needed unless the local cache is newer than the device
					syncAvailableFile.NextSyncAction = _versionComparer.IsVersionNewer(deviceVersionDescription, localCachedVersionDescription) ? FileSyncActions.SyncFromLocalCacheToDevice : FileSyncActions.NoAction;
				}

				// Special setting for online welcome screen --> always cache local
				if (syncAvailableFile.FileType == FileTypes.WelcomeScreen && syncAvailableFile.IsOnline && !syncAvailableFile.IsInLocalCache)
				{
					// The override applies only when the entry is not already set to sync to the
					// local cache, so a welcome screen that is online and not cached is at least
					// downloaded.
					if (!syncAvailableFile.IsSetToSyncToLocalCache)
					{
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("File [{0}] will be transferred to local cache even though it's not needed for sync.", syncAvailableFile);
						}

						// Manually overridden sync action
						syncAvailableFile.NextSyncAction = FileSyncActions.SyncFromOnlineToLocalCache;
					}
				}

				// Sync action group
				syncAvailableFile.NextSyncActionGroup = syncAvailableFile.FileType == FileTypes.DeviceSettings ? FileSyncActionGroups.AfterSettings : FileSyncActionGroups.BeforeSettings;
			}
		}

		/// <summary>
		/// Refreshes name, SKU, version, size and purchase flag from the source the chosen action
		/// reads: the online item for online actions, the cached item for cache-to-device. Entries
		/// with NoAction or DeleteFromDevice keep the fields from the first source in merge order.
		/// If the needed source is missing, the error is logged and the entry keeps its fields.
		/// </summary>
		private static void SetMergedFileLatestInfo(IList<FileInfoItem> syncAvailableFiles)
		{
			for (var i = 0; i < syncAvailableFiles.Count; i++)
			{
				var syncAvailableFile = syncAvailableFiles[i];
				switch (syncAvailableFile.NextSyncAction)
				{
					case FileSyncActions.SyncFromOnlineToLocalCache:
					case FileSyncActions.SyncFromOnlineToLocalCacheAndDevice:
					case FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice:
						if (syncAvailableFile.OnlineFileInfo == null)
						{
							if (IsLogErrorEnabled)
							{
								Log.ErrorFormat("File [{0}] is set to sync from online, but the online file is not available.", syncAvailableFile);
							}
							continue;
						}

						SetInfoFieldsFromOtherItem(syncAvailableFile.OnlineFileInfo, syncAvailableFile);

						break;

					case FileSyncActions.SyncFromLocalCacheToDevice:
						if (syncAvailableFile.LocalCachedFileInfo == null)
						{
							if (IsLogErrorEnabled)
							{
								Log.ErrorFormat("File [{0}] is set to sync from local cache, but the cached file is not available.", syncAvailableFile);
							}
							continue;
						}

						SetInfoFieldsFromOtherItem(syncAvailableFile.LocalCachedFileInfo, syncAvailableFile);

						break;
				}
			}
		}

		/// <summary>
		/// Only these six fields are copied; paths, flags and source references on the target stay
		/// as the merge left them.
		/// </summary>
		private static void SetInfoFieldsFromOtherItem(FileInfoItem fromFileInfo, FileInfoItem toFileInfo)
		{
			toFileInfo.Name = fromFileInfo.Name;
			toFileInfo.SKU = fromFileInfo.SKU;
			toFileInfo.VersionDescription = fromFileInfo.VersionDescription;
			toFileInfo.VersionDate = fromFileInfo.VersionDate;
			toFileInfo.ByteLength = fromFileInfo.ByteLength;
			toFileInfo.RequiresPurchase = fromFileInfo.RequiresPurchase;
		}

		/// <summary>
		/// Overrides are tried in priority order, and the first that applies wins.
		/// Purchase-required files get NoAction, then unsupported types do. Fan decks under manual
		/// sync that are not selected are deleted if on the device, else left alone.
		/// IsFileSelectedForManualSync is reached only when IsSyncManualForFileType is true, which
		/// holds only for fan decks, so its exception is not triggered here.
		/// </summary>
		private void SetFinalNextSyncAction(string deviceId, IEnumerable<FileInfoItem> syncAvailableFiles)
		{
			var activeDeviceOptions = _deviceSyncOptionsModel[deviceId];
			if (IsLogInfoEnabled)
			{
				Log.InfoFormat("Sync mode for fan decks for device is {0}.", activeDeviceOptions.ShouldSyncAllFanDecks ? "automatic" : "manual");
			}

			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				// Set no action for files that the presenter account does not have rights for
				if (syncAvailableFile.RequiresPurchase)
				{
					syncAvailableFile.NextSyncAction = FileSyncActions.NoAction;
				}

				// Set no action for files of unknown types
				else if (!IsSupportedFileType(syncAvailableFile))
				{
					syncAvailableFile.NextSyncAction = FileSyncActions.NoAction;
				}

				// Manual sync files that are not selected are deleted from the device if present, otherwise left alone
				else if (IsSyncManualForFileType(activeDeviceOptions, syncAvailableFile.FileType) && !IsFileSelectedForManualSync(activeDeviceOptions, syncAvailableFile))
				{
					syncAvailableFile.NextSyncAction = syncAvailableFile.IsOnDevice ? FileSyncActions.DeleteFromDevice : FileSyncActions.NoAction;
				}
			}
		}

		/// <summary>
		/// These ten types must also each have a case in SetDefaultNextSyncRebootAction. A type
		/// added here but not there would throw ArgumentOutOfRangeException during sync planning.
		/// </summary>
		private static bool IsSupportedFileType(FileInfoItem fileInfo)
		{
			switch (fileInfo.FileType)
			{
				case FileTypes.Fandeck:
				case FileTypes.Firmware:
				case FileTypes.DeviceSettings:
				case FileTypes.Bootloader:
				case FileTypes.WelcomeScreen:
				case FileTypes.MeasurementScreen:
				case FileTypes.InversionMatrix:
				case FileTypes.StartSound:
				case FileTypes.EndSound:
				case FileTypes.MulticolorSound:
					return true;
			}

			if (IsLogDebugEnabled)
			{
				Log.DebugFormat("Skipping file with unknown type [{0}] for sync.", fileInfo);
			}

			return false;
		}

		/// <summary>
		/// Entries with NoAction or a cache-only download are skipped because nothing reaches the
		/// device. DeleteFromDevice entries still get a reboot action by type. The default branch
		/// throws for any other type; it is reached only if an unsupported type kept an action past
		/// SetFinalNextSyncAction.
		/// </summary>
		private static void SetDefaultNextSyncRebootAction(IEnumerable<FileInfoItem> syncAvailableFiles)
		{
			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				// Only computes reboot action for non-upload actions
				if (syncAvailableFile.NextSyncAction == FileSyncActions.NoAction || syncAvailableFile.NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCache)
				{
					continue;
				}

				// Set default reboot action for the first step of sync process (and ignore files that don't need reboot)
				switch (syncAvailableFile.FileType)
				{
					case FileTypes.Firmware:
					case FileTypes.Bootloader:
					case FileTypes.WelcomeScreen:
					case FileTypes.InversionMatrix:
						syncAvailableFile.NextSyncRebootAction = FileSyncRebootActions.RebootAfterUpload;
						break;

					case FileTypes.Fandeck:
					case FileTypes.MeasurementScreen:
						syncAvailableFile.NextSyncRebootAction = FileSyncRebootActions.RebootAfterFirstUploadStep;
						break;

					case FileTypes.DeviceSettings:
					case FileTypes.StartSound:
					case FileTypes.EndSound:
					case FileTypes.MulticolorSound:
						syncAvailableFile.NextSyncRebootAction = FileSyncRebootActions.NoReboot;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Set for every entry, so flags from an earlier run are cleared. Only fan decks being
		/// uploaded need enabling after sync, and of those only ones already on the device need
		/// deleting before upload.
		/// </summary>
		private static void SetRequirementFlags(IEnumerable<FileInfoItem> syncAvailableFiles)
		{
			// Enable/disable support
			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				// Determine needed flags
				var requiresMultiStepEnabling = syncAvailableFile.NextSyncActionVerb == FileSyncActionVerbs.Upload && syncAvailableFile.FileType == FileTypes.Fandeck;

				// Set flags
				syncAvailableFile.RequiresEnablingAfterSync = requiresMultiStepEnabling;
				// Example: a fan deck upload that is not on the device gets enabling true and
				// delete-before-upload false.
				syncAvailableFile.RequiresDeleteBeforeUpload = requiresMultiStepEnabling && syncAvailableFile.IsOnDevice;
			}
		}

		/// <summary>
		/// Walks the sorted list from the end to find the last entry with an action in the
		/// BeforeSettings group, and only that entry decides. Example: sorted [Fandeck
		/// (RebootAfterFirstUploadStep), Firmware (RebootAfterUpload), DeviceSettings
		/// (AfterSettings)]. The walk skips DeviceSettings, stops at Firmware, and the fan deck is
		/// set to NoReboot. If no entry qualifies, nothing changes.
		/// </summary>
		private static void RemoveUnnecessaryRebootStep(IList<FileInfoItem> syncAvailableFiles)
		{
			for (var i = syncAvailableFiles.Count - 1; i >= 0; i--)
			{
				var syncAvailableFile = syncAvailableFiles[i];

				// Avoid extra reboot for upload actions before settings
				if (syncAvailableFile.NextSyncAction != FileSyncActions.NoAction && syncAvailableFile.NextSyncActionGroup == FileSyncActionGroups.BeforeSettings)
				{
					// If this file will be rebooted the device already, set all other sync files to not reboot
					if (syncAvailableFile.NextSyncRebootAction == FileSyncRebootActions.RebootAfterUpload)
					{
						SetRebootAfterFirstUploadStepFilesToNoReboot(syncAvailableFiles, syncAvailableFile);
					}

					// Stops after the first qualifying entry from the end, whether or not it
					// reboots.
					break;
				}
			}
		}

		/// <summary>
		/// Changes every RebootAfterFirstUploadStep entry in the list, in any action group. The
		/// file argument is used only for the log message.
		/// </summary>
		private static void SetRebootAfterFirstUploadStepFilesToNoReboot(IEnumerable<FileInfoItem> syncAvailableFiles, INamedIdentifiedItem fileInfo)
		{
			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				if (syncAvailableFile.NextSyncRebootAction == FileSyncRebootActions.RebootAfterFirstUploadStep)
				{
					if (IsLogDebugEnabled)
					{
						Log.DebugFormat("Will skip final reboot for file [{0}] because will already reboot at the end of sync for file [{1}].", syncAvailableFile.Name, fileInfo.Name);
					}
					syncAvailableFile.NextSyncRebootAction = FileSyncRebootActions.NoReboot;
				}
			}
		}

		/// <summary>
		/// Re-applies selection to the fan-deck entries the model already holds, for example after
		/// the device's sync options change.
		/// </summary>
		public void SetIsSelectedForDeviceSyncFromOptions(string deviceId)
		{
			var fandeckSyncAvailableFiles = _fileInfoModel.GetSyncAvailableFiles(deviceId, FileTypes.Fandeck);
			SetIsSelectedForDeviceSyncFromOptions(deviceId, fandeckSyncAvailableFiles);
		}

		/// <summary>
		/// Fan decks under manual sync are selected only if their ID is among those chosen in the
		/// options. Every other entry, including all non-fan-deck types, is selected exactly when
		/// it does not require purchase.
		/// </summary>
		private void SetIsSelectedForDeviceSyncFromOptions(string deviceId, IEnumerable<FileInfoItem> syncAvailableFiles)
		{
			var activeDeviceOptions = _deviceSyncOptionsModel[deviceId];

			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				// Determine flag based on FileType and device options
				bool isSelectedForDeviceSync;
				if (IsSyncManualForFileType(activeDeviceOptions, syncAvailableFile.FileType))
				{
					// Sync based on selected file IDs whenever device options say to sync those file types manually:
					isSelectedForDeviceSync = IsFileSelectedForManualSync(activeDeviceOptions, syncAvailableFile);
				}
				else
				{
					// Default to true any files that the presenter account has rights for (i.e., the user can sync):
					isSelectedForDeviceSync = !syncAvailableFile.RequiresPurchase;
				}

				syncAvailableFile.IsSelectedForDeviceSync = isSelectedForDeviceSync;
			}
		}

		private static bool IsSyncManualForFileType(IDeviceSyncOptionSet activeDeviceOptions, FileTypes fileType)
		{
			// Get whether we should sync all without sync available files checked for current file type
			if (fileType == FileTypes.Fandeck)
			{
				// Manual mode for fan decks is the opposite of the sync-all option; all other
				// types always report automatic.
				return !activeDeviceOptions.ShouldSyncAllFanDecks;
			}

			// Other file types don't have selection options that affect whether they are "selected for device sync" state
			return false;
		}

		/// <summary>
		/// Callers must check IsSyncManualForFileType first, since any non-fan-deck file throws
		/// ArgumentException here.
		/// </summary>
		private static bool IsFileSelectedForManualSync(IDeviceSyncOptionSet activeDeviceOptions, FileInfoItem syncAvailableFile)
		{
			if (syncAvailableFile.FileType != FileTypes.Fandeck)
			{
				throw new ArgumentException("This method is only supported for fan deck type files.");
			}

			return activeDeviceOptions.IsFanDeckSelectedToSync(syncAvailableFile.ObjectId);
		}

		/// <summary>
		/// Rebuilds the saved manual selection from the current IsSelectedForDeviceSync flags. The
		/// options' own collection is cleared and refilled in place, so IDs no longer among the
		/// available fan decks are dropped.
		/// </summary>
		public void SetManualSyncFanDeckOptions(string deviceId)
		{
			var activeDeviceOptions = _deviceSyncOptionsModel[deviceId];
			var fandecksToSync = activeDeviceOptions.FanDecksSelectedToSync;

			// Remove use of sync available files that will never sync
			fandecksToSync.Clear();

			var syncAvailableFileInfos = _fileInfoModel.GetSyncAvailableFiles(deviceId, FileTypes.Fandeck);
			foreach (var fileInfo in syncAvailableFileInfos)
			{
				if (fileInfo.IsSelectedForDeviceSync)
				{
					// Each selected fan deck is stored by its ObjectId and current Name.
					var fanDeck = new NamedIdentifiedObject(fileInfo.ObjectId, fileInfo.Name);
					fandecksToSync.Add(fanDeck);
				}
			}
		}

		/// <summary>
		/// Intended after cache transfers. An entry that needs the cache copy for a device update
		/// but is still not cached becomes NoAction. A cache-only download becomes NoAction either
		/// way, since it is either done or cannot be done.
		/// </summary>
		public void UpdateNextSyncActionBasedOnLocalCache(string deviceId)
		{
			var syncFilesToBeUpdatedOnDevice = _fileInfoModel.GetSyncFilesToBeUpdatedOnDevice(deviceId, FileSyncActionGroups.Any);
			foreach (var syncAvailableFile in syncFilesToBeUpdatedOnDevice)
			{
				// Sync action is to local cache to device
				if (syncAvailableFile.NextSyncAction == FileSyncActions.SyncFromLocalCacheToDevice || syncAvailableFile.NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCacheAndDevice)
				{
					// Local cache file is not available
					if (!syncAvailableFile.IsInLocalCache)
					{
						// Skip - will notify user that content is not available
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Will not update file [{0}] on the device b/c its local cache file is missing.", syncAvailableFile);
						}
						syncAvailableFile.NextSyncAction = FileSyncActions.NoAction;
						continue;
					}
				}

				// Sync action is to online to local cache
				if (syncAvailableFile.NextSyncAction == FileSyncActions.SyncFromOnlineToLocalCache)
				{
					if (IsLogDebugEnabled)
					{
						if (syncAvailableFile.IsInLocalCache)
						{
							Log.DebugFormat("No further action needed for file [{0}] because it is now in the local cache.", syncAvailableFile);
						}
						else
						{
							Log.DebugFormat("No further action possible for file [{0}], even though it's not in local cache.", syncAvailableFile);
						}
					}

					syncAvailableFile.NextSyncAction = FileSyncActions.NoAction;
				}
			}
		}

		/// <summary>
		/// Clears all local-cache state on the entry, including ByteLength, which
		/// SetFileToDownloadToCache later restores from the online response.
		/// </summary>
		public void UpdateStateForDeletedFile(FileInfoItem fileInfo)
		{
			fileInfo.IsInLocalCache = false;
			fileInfo.LocalDataFilePath = null;
			fileInfo.LocalMetadataFilePath = null;
			fileInfo.ByteLength = 0;
			fileInfo.BytesReceivedLength = 0;
			fileInfo.LocalCachedFileInfo = null;
		}

		/// <summary>
		/// Maps the current action to a variant that downloads first. NoAction becomes
		/// online-to-cache, cache-to-device becomes online-to-cache-and-device, and delete becomes
		/// online-to-cache-and-delete. Any other action throws. Nothing happens if the entry is
		/// already set to sync to cache; only a file that is not online logs an error.
		/// </summary>
		public void SetFileToDownloadToCache(FileInfoItem fileInfo)
		{
			// Only set if not already set
			if (fileInfo.IsOnline && !fileInfo.IsSetToSyncToLocalCache)
			{
				switch (fileInfo.NextSyncAction)
				{
					case FileSyncActions.NoAction:
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Flagging file [{0}] for download to local cache only.", fileInfo);
						}
						fileInfo.NextSyncAction = FileSyncActions.SyncFromOnlineToLocalCache;
						break;

					case FileSyncActions.SyncFromLocalCacheToDevice:
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Flagging file [{0}] for download to local cache and device after it was removed from local cache.", fileInfo);
						}
						fileInfo.NextSyncAction = FileSyncActions.SyncFromOnlineToLocalCacheAndDevice;
						break;

					case FileSyncActions.DeleteFromDevice:
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("Flagging file [{0}] for download to local cache and device deletion.", fileInfo);
						}
						fileInfo.NextSyncAction = FileSyncActions.SyncFromOnlineToLocalCacheAndDeleteFromDevice;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}

				// Update progress indicators because they were reset by removing the local cache file
				fileInfo.ByteLength = fileInfo.OnlineCachedResponseObject.ByteLength;
			}
			else if (!fileInfo.IsOnline && IsLogErrorEnabled)
			{
				Log.ErrorFormat("Cannot download file [{0}] to local cache because it is not available online.", fileInfo);
			}
		}

		/// <summary>
		/// Refreshes each merged entry's DeviceFileId from the device's current file list. Here the
		/// device file is the first argument to FindMatchingFile, so a device firmware or
		/// bootloader matched by type takes the merged entry's ObjectId.
		/// </summary>
		public void UpdateSyncAvailableDeviceFileIds(string deviceId)
		{
			// Get device files and available files
			var deviceFiles = _fileInfoModel.GetDeviceFiles(deviceId);
			var syncAvailableFiles = _fileInfoModel.GetSyncAvailableFiles(deviceId);

			// Update the online, local, and local cached lists with the latest information
			foreach (var syncAvailableFile in syncAvailableFiles)
			{
				var deviceFile = deviceFiles.FirstOrDefault(x => FindMatchingFile(x, syncAvailableFile));

				// Determine device ID
				string deviceFileIdToUse = null;
				// When no device file matches, the ID to use stays null. An entry marked on-device
				// is corrected, and its stored device ID is then cleared below.
				if (deviceFile == null)
				{
					if (syncAvailableFile.IsOnDevice)
					{
						if (IsLogDebugEnabled)
						{
							Log.DebugFormat("File [{0}] should have been on the device, but could not be found.", syncAvailableFile);
						}

						// Fix inconsistent state for user
						syncAvailableFile.IsOnDevice = false;
					}
				}
				else
				{
					deviceFileIdToUse = deviceFile.DeviceFileId;
				}

				// Update to latest ID if needed
				var existingDeviceFileId = syncAvailableFile.DeviceFileId;
				// The static string.Equals compares ordinally and accepts nulls, so a null-to-null
				// pair is treated as unchanged.
				if (!string.Equals(existingDeviceFileId, deviceFileIdToUse))
				{
					if (IsLogDebugEnabled)
					{
						Log.DebugFormat("Updating device file ID of file [{0}] from [{1}] to [{2}].", syncAvailableFile, existingDeviceFileId, deviceFileIdToUse);
					}

					// Use the new ID of the file
					syncAvailableFile.DeviceFileId = deviceFileIdToUse;
				}
			}
		}
	}
}
