/*
 * Rebuilds the list of locally cached files from disk. Each file type has a cache subfolder
 * holding pairs of an XML metadata file and a .data file, both named by the file ID. Each pair is
 * checked in turn: the data file must exist, the ID inside the metadata must match the file name,
 * and the data size must match unless the file is compressed. A pair that fails a check has its
 * files deleted and is left out, and afterwards any .data file with no loaded metadata is deleted.
 * The class also writes metadata, checks for data files and removes cache entries, telling the
 * merger when it does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Serialization;
using WelroLio.Core.Utility;
using FileInfo = WelroLio.Capsure.SyncWebService.FileInfo;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class FileLocalCacheModel : IFileLocalCacheModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;
        /// <summary>
        /// Suffix of the payload file in each pair; the matching metadata file has the same base
        /// name with the .xml suffix below.
        /// </summary>
        public const string FileDataExtension = ".data";
        public const string FileMetadataExtension = ".xml";

        private readonly ISyncAppFileUtility _syncAppFileUtility;
        private readonly IFileUtility _fileUtility;
        private readonly IXmlSerializerWrapper<FileInfo> _fileInfoSerializer;
        private readonly IFileInfoMerger _fileInfoMerger;

        public FileLocalCacheModel(
            ISyncAppFileUtility syncAppFileUtility, 
            IFileUtility fileUtility, 
            IXmlSerializerWrapper<FileInfo> fileInfoSerializer,
            IFileInfoMerger fileInfoMerger)
        {
            _syncAppFileUtility = syncAppFileUtility;
            _fileUtility = fileUtility;
            _fileInfoSerializer = fileInfoSerializer;
            _fileInfoMerger = fileInfoMerger;
        }

        /// <summary>
        /// Walks every FileTypes value except Any, one cache subfolder each, and collects all valid
        /// items into a single list.
        /// </summary>
        public List<FileInfoItem> LoadLocalCachedFiles()
        {
            var fileList = new List<FileInfoItem>();

            foreach (var fileType in Enum<FileTypes>.GetValues())
            {
                if (fileType != FileTypes.Any)
                {
                    LoadLocalCachedFiles(fileType, fileList);
                }
            }

            return fileList;
        }

        /// <summary>
        /// Loads the local cached files from the lowest level file type folder and stores into the fileList
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <param name="fileList">The file list.</param>
        private void LoadLocalCachedFiles(FileTypes fileType, ICollection<FileInfoItem> fileList)
        {
            // make sure directory for file type exists            
            var fileCachePath = _syncAppFileUtility.EnsureCacheRootSubdirExists(fileType);

            // get a list of all the metadata files
            var files = _fileUtility.GetFullPathsOfFilesInDir(fileCachePath, FileMetadataExtension);

            // A null result means the pair failed a check and its files were already deleted, so
            // it is not added.
            foreach (var file in files)
            {
                // load each metadata file into FileInfoItem. If metadata and data sizes don't match then delete them both
                var fileInfoItem = LoadFileInfoItemFromMetadataPath(fileCachePath, file);
                if (fileInfoItem != null)
                {
                    fileList.Add(fileInfoItem);
                }
            }

            // Runs after this folder's metadata is loaded, so only data files that have a valid
            // item survive. The list also holds items from earlier folders, but those paths cannot
            // match files in this folder.
            DeleteOrphanDataFiles(fileCachePath, fileList);
        }

        /// <summary>
        /// Delete any data files in the file type folder that aren't referenced in the file info list
        /// </summary>
        /// <param name="fileCachePath">The file cache path.</param>
        /// <param name="fileList">The file list.</param>
        private void DeleteOrphanDataFiles(string fileCachePath, IEnumerable<FileInfoItem> fileList)
        {
            // find any data files in the directory
            var dataFiles = _fileUtility.GetFullPathsOfFilesInDir(fileCachePath, FileDataExtension);

            // find any data files that don't have a file info item
            var orphanFiles = dataFiles.Where(dataFilePath => fileList.FirstOrDefault(x => x.LocalDataFilePath == dataFilePath) == null);

            // A data file counts as referenced only when its path string exactly equals some
            // item's LocalDataFilePath; the filter is evaluated lazily as this loop runs.
            foreach (var orphanFile in orphanFiles)
            {
                if (IsLogDebugEnabled)
                {
                    Log.DebugFormat("Deleting orphan data file [{0}] because it does not have an associated metadata file ...", orphanFile);
                }

                _fileUtility.DeleteFile(orphanFile);
            }
        }

        /// <summary>
        /// Public entry point that takes the cache folder from the metadata file's parent
        /// directory.
        /// </summary>
        public FileInfoItem LoadFileInfoItemFromMetadataPath(string metadataFilePath)
        {
            var fileCachePath = _fileUtility.GetParentFullPath(metadataFilePath);
            return LoadFileInfoItemFromMetadataPath(fileCachePath, metadataFilePath);
        }

        private FileInfoItem LoadFileInfoItemFromMetadataPath(string fileCachePath, string metadataFilePath)
        {

            var fileId = _fileUtility.GetFileNameWithoutExtension(metadataFilePath);
            var dataFilePath = _fileUtility.CombinePath(fileCachePath, fileId + FileDataExtension);

            var fileInfo = _fileInfoSerializer.ReadFromFile(metadataFilePath);

            // A missing data file deletes only the metadata file, because there is no data file to
            // delete.
            if (!DataFileExists(metadataFilePath, dataFilePath, fileId, fileInfo))
            {
                return null;
            }

            // The file ID stored inside the metadata must equal the file name's ID; if not, both
            // files are deleted.
            if (!FileIdsMatch(metadataFilePath, dataFilePath, fileId, fileInfo))
            {
                return null;
            }

            // Items loaded from the cache are marked as not online and as present in the cache.
            // BytesReceivedLength is set to the full ByteLength, so they count as completely
            // received.
            var fileInfoItem = new FileInfoItem(fileInfo)
            {
                IsOnline = false,
                BytesReceivedLength = fileInfo.ByteLength,
                IsInLocalCache = true,
                LocalDataFilePath = dataFilePath,
                LocalMetadataFilePath = metadataFilePath
            };

            // The size check runs on the built item and, when it fails, deletes both the data and
            // metadata files.
            if (!DataFileSizeMatches(fileInfoItem, true))
            {
                return null;
            }

            if (IsLogDebugEnabled)
            {
                Log.DebugFormat("Successfully processed local cache file [{0}] ({1}) ...", fileInfoItem, fileId); 
            }            

            return fileInfoItem;
        }

        private bool DataFileExists(string metadataFilePath, string dataFilePath, string fileId, FileInfo fileInfo)
        {            
            if (!_fileUtility.FileExists(dataFilePath))
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Metadata file [{0}] ({1}) had no corresponding data file, so deleting it ...", fileInfo.Description, fileId);
                }

                DeleteFiles(false, dataFilePath, true, metadataFilePath);                

                return false;
            }

            return true;
        }

        private bool FileIdsMatch(string metadataFilePath, string dataFilePath, string fileId, FileInfo fileInfo)
        {
            if (fileId != fileInfo.FileID)
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Metadata file [{0}] ({1}) was invalid b/c its internal ID [{2}] was not [{3}], so deleting metadata and data files ...",
                        fileInfo.Description, fileId, fileInfo.FileID, fileId);
                }

                DeleteFiles(true, dataFilePath, true, metadataFilePath);

                return false;
            }

            return true;
        }

        private bool DataFileSizeMatches(FileInfoItem fileInfo, bool deleteMetadataFile)
        {
            // Compressed entries are accepted without comparing sizes.
            if (fileInfo.IsCompressed)
            {
                return true;
            }

            var actualFileSize = _fileUtility.GetFileSize(fileInfo.LocalDataFilePath);

            // Uncompressed data must be exactly ByteLength bytes. For example, ByteLength 2048
            // with a 2040-byte file fails, and the data file is deleted along with the metadata if
            // deleteMetadataFile is true.
            if (actualFileSize != fileInfo.ByteLength)
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Metadata file [{0}] ({1}) was invalid b/c its internal size [{2}] was not [{3}], so deleting associated file(s) ...",
                        fileInfo, fileInfo.ObjectId, fileInfo.ByteLength, actualFileSize);
                }

                DeleteFiles(true, fileInfo.LocalDataFilePath, deleteMetadataFile, fileInfo.LocalMetadataFilePath);                

                return false;
            }

            return true;
        }

        public void WriteFileInfoToFile(string filePath, FileInfo fileInfoToWrite)
        {
            _fileInfoSerializer.WriteToFile(filePath, fileInfoToWrite);
        }

        public bool DoesDataFileExist(FileInfoItem fileInfo)
        {
            return _fileUtility.FileExists(fileInfo.LocalDataFilePath);
        }

        /// <summary>
        /// Removes both files of the entry, then lets the merger update its state for the deleted
        /// file.
        /// </summary>
        public void DeleteLocalCacheFiles(FileInfoItem fileInfo)
        {
            DeleteFiles(true, fileInfo.LocalDataFilePath, true, fileInfo.LocalMetadataFilePath);

            _fileInfoMerger.UpdateStateForDeletedFile(fileInfo);
        }

        /// <summary>
        /// Each flag controls whether its own path is deleted, so callers can remove either file
        /// alone or both.
        /// </summary>
        private void DeleteFiles(bool deleteDataFile, string dataFilePath, bool deleteMetadataFile, string metadataFilePath)
        {
            if (deleteDataFile)
            {
                _fileUtility.DeleteFile(dataFilePath);
            }

            if (deleteMetadataFile)
            {
                _fileUtility.DeleteFile(metadataFilePath);
            }
        }
    }
}
