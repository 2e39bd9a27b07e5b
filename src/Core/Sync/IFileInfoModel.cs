/*
 * Per-device registry of file info lists in four views: online files from the web service, locally
 * cached files, files on the device, and files available to sync. Setters replace a whole list for
 * one device id, and getters have overloads filtered by FileTypes. The sync-available view can
 * also be searched by device file id or local data path, and two events announce changes to the
 * sync-available and local-cache lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoModel
    {
        event Action SyncAvailableFilesUpdated;
        event Action LocalCachedFilesUpdated;

        IList<FileInfoItem> GetOnlineFiles(string deviceId);
        /// <summary>
        /// Unlike the other setters, this one takes the web service's FileInfo records rather than
        /// FileInfoItem.
        /// </summary>
        void SetOnlineFiles(string deviceId, IList<SyncWebService.FileInfo> files);

        IList<FileInfoItem> GetLocalCachedFiles(string deviceId);
        IEnumerable<FileInfoItem> GetLocalCachedFiles(string deviceId, FileTypes fileType);
        void SetLocalCachedFiles(string deviceId, IList<FileInfoItem> files);

        IList<FileInfoItem> GetDeviceFiles(string deviceId);
        IEnumerable<FileInfoItem> GetDeviceFiles(string deviceId, FileTypes fileType);
        void SetDeviceFiles(string deviceId, IList<FileInfoItem> files);

        IEnumerable<FileInfoItem> GetSyncAvailableFiles(string deviceId);
        IEnumerable<FileInfoItem> GetSyncAvailableFiles(string deviceId, FileTypes fileType);
        void SetSyncAvailableFiles(string deviceId, IList<FileInfoItem> files);

        IEnumerable<FileInfoItem> GetSyncFilesToBeUpdatedOnDevice(string deviceId, FileSyncActionGroups nextSyncActionGroup);
        IEnumerable<FileInfoItem> GetSyncFilesToBeUpdatedOnDevice(string deviceId, FileTypes fileType);

        FileInfoItem GetSyncAvailableFileByDeviceFileId(string deviceId, string deviceFileId);
        FileInfoItem GetSyncAvailableFileByLocalDataPath(string deviceId, string localDataFilePath);
    }
}
