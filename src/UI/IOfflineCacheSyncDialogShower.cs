/*
 * Asks for the cache archive file path to save to or to open.
 */
namespace WelroLio.Capsure.UI
{
    public interface IOfflineCacheSyncDialogShower
    {
        string GetSaveCacheArchiveFilePath();
        string GetOpenCacheArchiveFilePath();
    }
}
