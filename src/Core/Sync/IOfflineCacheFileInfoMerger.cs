/*
 * Updates a device's next sync actions for downloading the offline cache.
 */
namespace WelroLio.Capsure.Core.Sync
{
    public interface IOfflineCacheFileInfoMerger
    {
        void UpdateNextSyncActionForCacheDownload(string deviceId);
    }
}
