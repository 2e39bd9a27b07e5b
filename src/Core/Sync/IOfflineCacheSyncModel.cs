/*
 * Downloading sync model that starts an offline cache sync, with the flag choosing backup, and a
 * completion callback.
 */
using System;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IOfflineCacheSyncModel : IFileDownloadingSyncModel
    {
        void BeginCacheSync(bool isBackup, Action syncEndAction);
    }
}
