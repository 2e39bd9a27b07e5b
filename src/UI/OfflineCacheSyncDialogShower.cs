using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.ImportExport;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Asks the user where to write the offline cache archive, or which archive to read, through the top-most file dialogs.
    /// </summary>
    [InjectedSingleton]
    public class OfflineCacheSyncDialogShower : IOfflineCacheSyncDialogShower
    {
        /// <summary>
        /// The offline cache archive is a zip file.
        /// </summary>
        public const string ArchiveFileExtension = ".zip";

        private readonly ITimedSyncDialogShower _timedSyncDialogShower;
        private readonly IFileImportExportOptionProvider _fileImportExportOptionProvider;

        public OfflineCacheSyncDialogShower(ITimedSyncDialogShower timedSyncDialogShower, IFileImportExportOptionProvider fileImportExportOptionProvider)
        {
            _timedSyncDialogShower = timedSyncDialogShower;
            _fileImportExportOptionProvider = fileImportExportOptionProvider;
        }

        /// <returns>The archive path to write, or null if the user cancelled.</returns>
        public string GetSaveCacheArchiveFilePath()
        {
            var result = _timedSyncDialogShower.ShowTopMostFileSaveDialog(Resources.OfflineCacheSyncDialogShower_DialogTitle,
                ArchiveFileFilter, Resources.OfflineCacheSyncDialogShower_DefaultFilename);
            // A null dialog result means the user cancelled, and callers get null rather than an
            // empty path.
            return result == null ? null : result.FilePath;
        }

        /// <returns>The archive path to read, or null if the user cancelled.</returns>
        public string GetOpenCacheArchiveFilePath()
        {
            string[] filePaths = _timedSyncDialogShower.ShowTopMostFileOpenDialog(Resources.OfflineCacheSyncDialogShower_DialogTitle,
                ArchiveFileFilter, false, 0);
            // Multi-select is off, so only the first path is used. A null or empty array both
            // count as cancelled.
            return filePaths == null || filePaths.Length == 0 ? null : filePaths[0];
        }

        private string ArchiveFileFilter
        {
            // Built on each access, so the save and open dialogs always share the same zip filter.
            get { return _fileImportExportOptionProvider.GetFileTypeFilter(Resources.OfflineCacheSyncDialogShower_FileType, ArchiveFileExtension); }
        }
    }
}
