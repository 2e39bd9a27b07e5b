/*
 * Keeps four per-device file lists (online, locally cached, on the device, and available to sync),
 * each in its own IFileInfoDictionary keyed by device ID, and offers filtered views of them.
 * Online entries arrive as FileInfo and are converted to FileInfoItem when stored. The other three
 * lists store items as given. Setting the cached or sync-available list raises the matching event
 * through DelegateHelper.BeginInvoke. The filtering getters return deferred LINQ queries over the
 * list fetched at call time, so the filter runs only when the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class FileInfoModel : IFileInfoModel
    {
        // by device ID
        private IFileInfoDictionary<FileInfo> OnlineFileDictionary { get; set; }
        private IFileInfoDictionary<FileInfoItem> LocalCachedFileDictionary { get; set; }
        private IFileInfoDictionary<FileInfoItem> DeviceFileDictionary { get; set; }
        private IFileInfoDictionary<FileInfoItem> SyncAvailableFileDictionary { get; set; }


        /// <summary>
        /// Raised only by SetSyncAvailableFiles, after the new list is stored; Clear does not raise
        /// it.
        /// </summary>
        public event Action SyncAvailableFilesUpdated;
        /// <summary>
        /// Raised only by SetLocalCachedFiles, after the new list is stored; Clear does not raise
        /// it.
        /// </summary>
        public event Action LocalCachedFilesUpdated;

        public FileInfoModel()
        {
            InitDictionaries();
        }

        private void InitDictionaries()
        {
            // The converter drops every FileInfo whose FileID is null or empty and wraps the rest
            // in FileInfoItem. For example, three files where one has an empty FileID store two
            // items.
            OnlineFileDictionary = new FileInfoDictionary<FileInfo>(filesToConvert => filesToConvert
                                                                                         .Where(fileToConvert =>
                                                                                                !String.IsNullOrEmpty(
                                                                                                    fileToConvert.
                                                                                                        FileID))
                                                                                         .Select(fileToConvert =>
                                                                                                 new FileInfoItem(
                                                                                                     fileToConvert))
                                                                                         .ToList());
            // The cached, device and sync-available lists already hold FileInfoItem, so their
            // converters pass the input through unchanged.
            LocalCachedFileDictionary =
                new FileInfoDictionary<FileInfoItem>(filesToConvert => filesToConvert);
            DeviceFileDictionary = new FileInfoDictionary<FileInfoItem>(filesToConvert => filesToConvert);
            SyncAvailableFileDictionary = new FileInfoDictionary<FileInfoItem>(filesToConvert => filesToConvert);
        }

        /// <summary>
        /// Removes the device's entries from all four dictionaries. No update event is raised, so
        /// listeners are not told that the lists are now empty.
        /// </summary>
        public void Clear(string deviceId)
        {
            OnlineFileDictionary.Clear(deviceId);
            LocalCachedFileDictionary.Clear(deviceId);
            DeviceFileDictionary.Clear(deviceId);
            SyncAvailableFileDictionary.Clear(deviceId);
        }

        public IList<FileInfoItem> GetOnlineFiles(string deviceId)
        {
            return OnlineFileDictionary[deviceId];
        }

        public void SetOnlineFiles(string deviceId, IList<FileInfo> files)
        {
            OnlineFileDictionary.SetFiles(deviceId, files);
        }

        public IList<FileInfoItem> GetLocalCachedFiles(string deviceId)
        {
            return LocalCachedFileDictionary[deviceId];
        }

        /// <summary>
        /// The type filter is deferred and runs over the list object fetched here. A later
        /// SetLocalCachedFiles call does not change which list an already returned query reads.
        /// </summary>
        public IEnumerable<FileInfoItem> GetLocalCachedFiles(string deviceId, FileTypes fileType)
        {
            IList<FileInfoItem> localCachedFiles = GetLocalCachedFiles(deviceId);
            IEnumerable<FileInfoItem> localCachedFilesOfType =
                localCachedFiles
                    .Where(file =>
                           file.FileType == fileType);
            return localCachedFilesOfType;
        }

        public void SetLocalCachedFiles(string deviceId, IList<FileInfoItem> files)
        {
            LocalCachedFileDictionary.SetFiles(deviceId, files);
            // The list is stored before the event is raised, so a handler that calls
            // GetLocalCachedFiles sees the new list.
            DelegateHelper.BeginInvoke(LocalCachedFilesUpdated);
        }

        public IList<FileInfoItem> GetDeviceFiles(string deviceId)
        {
            return DeviceFileDictionary[deviceId];
        }

        public IEnumerable<FileInfoItem> GetDeviceFiles(string deviceId, FileTypes fileType)
        {
            IList<FileInfoItem> deviceFiles = GetDeviceFiles(deviceId);
            IEnumerable<FileInfoItem> deviceFilesOfType =
                deviceFiles
                    .Where(file =>
                           file.FileType == fileType);
            return deviceFilesOfType;
        }

        /// <summary>
        /// Unlike the cached and sync-available setters, this one raises no event.
        /// </summary>
        public void SetDeviceFiles(string deviceId, IList<FileInfoItem> files)
        {
            DeviceFileDictionary.SetFiles(deviceId, files);
        }

        public IEnumerable<FileInfoItem> GetSyncAvailableFiles(string deviceId)
        {
            return SyncAvailableFileDictionary[deviceId];
        }

        /// <summary>
        /// This is a deferred filter on FileType over the sync-available list fetched at call time.
        /// </summary>
        public IEnumerable<FileInfoItem> GetSyncAvailableFiles(string deviceId, FileTypes fileType)
        {
            IEnumerable<FileInfoItem> syncAvailableFiles =
                GetSyncAvailableFiles(deviceId);
            var syncAvailableFileForGivenType =
                syncAvailableFiles
                    .Where(file =>
                           file.FileType == fileType);
            return syncAvailableFileForGivenType;
        }

        public void SetSyncAvailableFiles(string deviceId, IList<FileInfoItem> files)
        {
            SyncAvailableFileDictionary.SetFiles(deviceId, files);
            DelegateHelper.BeginInvoke(SyncAvailableFilesUpdated);
        }

        /// <summary>
        /// Keeps the sync-available items whose NextSyncAction is not NoAction. If the group is
        /// Any, the action group is not checked; otherwise NextSyncActionGroup must equal it. For
        /// example, with the group Any, items whose actions fall in two different groups are both
        /// returned, while an item with NoAction is always skipped.
        /// </summary>
        public IEnumerable<FileInfoItem> GetSyncFilesToBeUpdatedOnDevice(string deviceId,
                                                                         FileSyncActionGroups nextSyncActionGroup)
        {
            IEnumerable<FileInfoItem> syncAvailableFiles = GetSyncAvailableFiles(deviceId);
            IEnumerable<FileInfoItem> nextSyncActionItems =
                syncAvailableFiles
                    .Where(syncAvailableFile =>
                           syncAvailableFile.NextSyncAction != FileSyncActions.NoAction &&
                           (nextSyncActionGroup == FileSyncActionGroups.Any ||
                            syncAvailableFile.NextSyncActionGroup == nextSyncActionGroup));

            return nextSyncActionItems;
        }

        /// <summary>
        /// Passing Any means only the NoAction check and the FileType filter apply.
        /// </summary>
        public IEnumerable<FileInfoItem> GetSyncFilesToBeUpdatedOnDevice(string deviceId, FileTypes fileType)
        {
            IEnumerable<FileInfoItem> syncFilesToBeUpdatedOnDevice =
                GetSyncFilesToBeUpdatedOnDevice(deviceId, FileSyncActionGroups.Any);

            syncFilesToBeUpdatedOnDevice =
                syncFilesToBeUpdatedOnDevice
                    .Where(file =>
                           file.FileType == fileType);

            return syncFilesToBeUpdatedOnDevice;
        }

        /// <summary>
        /// A single ID is matched against both DeviceFileId and SKU. The first item in list order
        /// that matches either field wins, and the result is null if none match.
        /// </summary>
        public FileInfoItem GetSyncAvailableFileByDeviceFileId(string deviceId, string deviceFileId)
        {
            IEnumerable<FileInfoItem> syncAvailableFiles = GetSyncAvailableFiles(deviceId);
            FileInfoItem syncAvailableFile =
                syncAvailableFiles
                    .FirstOrDefault(eachFileInfo =>
                                    eachFileInfo.DeviceFileId == deviceFileId ||
                                    eachFileInfo.SKU == deviceFileId);

            return syncAvailableFile;
        }

        /// <summary>
        /// Uses exact string equality on LocalDataFilePath, so paths that differ only in case or
        /// separators do not match. Returns null when no item matches.
        /// </summary>
        public FileInfoItem GetSyncAvailableFileByLocalDataPath(string deviceId, string localDataFilePath)
        {
            IEnumerable<FileInfoItem> syncAvailableFiles = GetSyncAvailableFiles(deviceId);
            FileInfoItem syncAvailableFile =
                syncAvailableFiles
                    .FirstOrDefault(eachFileInfo =>
                                    eachFileInfo.LocalDataFilePath == localDataFilePath);

            return syncAvailableFile;
        }
    }
}
