/*
 * Prepares a device's sync-available files for a download into the offline cache. Every file's
 * next action is first reset to NoAction. Only archived file types are then compared by version
 * and may be marked for download to the cache, so every other file keeps NoAction.
 */
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class OfflineCacheFileInfoMerger : IOfflineCacheFileInfoMerger
    {
        private readonly IFileInfoModel _fileInfoModel;
        private readonly IVersionComparer _versionComparer;
        private readonly IFileInfoMerger _fileInfoMerger;

        public OfflineCacheFileInfoMerger(
            IFileInfoModel fileInfoModel,
            IVersionComparer versionComparer,
            IFileInfoMerger fileInfoMerger)
        {
            _fileInfoModel = fileInfoModel;
            _versionComparer = versionComparer;
            _fileInfoMerger = fileInfoMerger;
        }

        public void UpdateNextSyncActionForCacheDownload(string deviceId)
        {
            var syncAvailableFiles = _fileInfoModel.GetSyncAvailableFiles(deviceId);

            foreach (var fileInfo in syncAvailableFiles)
            {
                // The reset comes first so that non-archived files, and archived ones the comparer
                // does not flag, end with NoAction.
                fileInfo.NextSyncAction = FileSyncActions.NoAction;

                if (CapsureConstants.ArchivedFileTypes.Contains(fileInfo.FileType))
                {
                    var onlineFileVersion = fileInfo.OnlineVersionDescription;
                    var localCachedFileVersion = fileInfo.LocalCachedVersionDescription;

                    // The cached version description is passed first and the online one second; a
                    // true result marks the file for download to the cache.
                    if (_versionComparer.IsVersionNewer(localCachedFileVersion, onlineFileVersion))
                    {
                        _fileInfoMerger.SetFileToDownloadToCache(fileInfo);
                    }
                }
            }
        }
    }
}
