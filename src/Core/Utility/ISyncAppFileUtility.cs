/*
 * Resolves paths for the sync app: the options file for each option set, special folders,
 * cache-root subfolders per FileTypes, and files within them. Some folder getters take an
 * ensureExists flag or are named Ensure, and embedded resources can be written into a special
 * folder.
 */
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.Utility
{
    /// <summary>
    /// Special folders the utility resolves; CacheRoot is zero.
    /// </summary>
    public enum SpecialSyncAppFolders
    {
        CacheRoot = 0,
        SyncResources,
        DefaultSyncMeasurementOutput
    }

    /// <summary>
    /// Chooses between the app-wide options file and the device options file.
    /// </summary>
    public enum SyncAppOptionSets
    {
        App = 0,
        Device
    }
    
    public interface ISyncAppFileUtility
    {
        string GetOptionsFilePath(SyncAppOptionSets syncAppOptionSet);
        string GetDefaultSyncMeasurementOutputFilePath();

        string GetSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder);
        string GetSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder, bool ensureExists);

        string EnsureSpecialSyncAppFolderSubdirExists(SpecialSyncAppFolders specialAppFolder, string dirName);
        string EnsureCacheRootSubdirExists(FileTypes fileType);
        string GetFolderNameForFileType(FileTypes fileType);

        string GetFileInSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder, string fileName);
        string GetFileInSpecialSyncAppFolderSubDir(SpecialSyncAppFolders specialAppFolder, FileTypes fileType, string fileName);

        bool WriteEmbeddedResourceInSpecialSyncAppFolder(string resourcePath, SpecialSyncAppFolders specialAppFolder, string fileName);
    }
}
