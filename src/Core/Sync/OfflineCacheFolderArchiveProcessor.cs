/*
 * Trims a folder tree before compression so that only archived file types remain. For each
 * FileTypes value not in ArchivedFileTypes, the subfolder named for that type is removed from the
 * top-level folder record.
 */
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Compression;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class OfflineCacheFolderArchiveProcessor : IOfflineCacheFolderArchiveProcessor
    {
        private readonly ISyncAppFileUtility _syncAppFileUtility;

        public OfflineCacheFolderArchiveProcessor(ISyncAppFileUtility syncAppFileUtility)
        {
            _syncAppFileUtility = syncAppFileUtility;
        }

        public void ProcessForCompress(FolderRecord topLevelFolder)
        {
            foreach (var fileType in Enum<SyncWebService.FileTypes>.GetValues())
            {
                // Only folders of archived types are kept; every other type's folder is removed by
                // name.
                if (!CapsureConstants.ArchivedFileTypes.Contains(fileType))
                {
                    var folderName = _syncAppFileUtility.GetFolderNameForFileType(fileType);
                    topLevelFolder.RemoveFolderNamed(folderName);
                }
            }
        }
    }
}
