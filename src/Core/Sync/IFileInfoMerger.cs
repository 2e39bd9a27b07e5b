/*
 * Works on file infos by device id or single file: it yields a device's sync-available files and
 * updates their selection, fan deck options, next sync action, deleted or download state, and
 * device file ids.
 */
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoMerger
    {
        List<FileInfoItem> GetSyncAvailableFilesForDevice(string deviceId);
        void SetIsSelectedForDeviceSyncFromOptions(string deviceId);
        void SetManualSyncFanDeckOptions(string deviceId);
        void UpdateNextSyncActionBasedOnLocalCache(string deviceId);
        void UpdateStateForDeletedFile(FileInfoItem fileInfo);
        void SetFileToDownloadToCache(FileInfoItem fileInfo);
        void UpdateSyncAvailableDeviceFileIds(string deviceId);
    }
}
