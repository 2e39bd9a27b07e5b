/*
 * Lists a device's files to download and gives the root path of the sync cache.
 */
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDownloadInfoUtility
    {
        IEnumerable<FileInfoItem> GetFilesToDownload(string deviceId);
        string SyncCacheRootPath { get; }
    }
}
