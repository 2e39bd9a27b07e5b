using WelroLio.Core.Compression;

namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Declares no members of its own. OfflineCacheSyncModel hands it to BeginCompress when writing
    /// the cache archive.
    /// </summary>
    public interface IOfflineCacheFolderArchiveProcessor : IFolderArchiveProcessor
    {
    }
}
