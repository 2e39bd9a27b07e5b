/*
 * Reads and writes the on-disk file cache: it loads all cached items or one item from a metadata
 * path, writes web-service file info to a path, checks for a data file and deletes an item's cache
 * files.
 */
using System.Collections.Generic;
using System.IO;
using log4net;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileLocalCacheModel
    {
        List<FileInfoItem> LoadLocalCachedFiles();
        FileInfoItem LoadFileInfoItemFromMetadataPath(string metadataFilePath);
        void WriteFileInfoToFile(string filePath, SyncWebService.FileInfo fileInfoToWrite);
        bool DoesDataFileExist(FileInfoItem fileInfo);
        void DeleteLocalCacheFiles(FileInfoItem fileInfo);
    }
}
