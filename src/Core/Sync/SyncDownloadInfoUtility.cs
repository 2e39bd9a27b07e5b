using System.Collections.Generic;
using System.Linq;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
	/// <summary>
	/// Utility that computes paths on the local sync file system for files that need to be synced.
	/// </summary>
	[InjectedSingleton]
	public class SyncDownloadInfoUtility : ISyncDownloadInfoUtility
	{
		private readonly IFileInfoModel _fileInfoModel;
		private readonly ISyncAppFileUtility _syncAppFileUtility;

		/// <summary>
		/// Constructor for dependency injection.
		/// </summary>
		public SyncDownloadInfoUtility(IFileInfoModel fileInfoModel, ISyncAppFileUtility syncAppFileUtility)
		{
			_fileInfoModel = fileInfoModel;
			_syncAppFileUtility = syncAppFileUtility;
		}

		/// <summary>
		/// Gets a list of files that need to be synced to the local cache.
		/// </summary>
		public IEnumerable<FileInfoItem> GetFilesToDownload(string deviceId)
		{
			IEnumerable<FileInfoItem> syncAvailableFiles = _fileInfoModel.GetSyncAvailableFiles(deviceId);
			// Where is deferred, so the loop below and every later enumeration of the result run
			// the filter again over the source. The paths set in the loop stay only if the source
			// yields the same FileInfoItem objects each time.
			IEnumerable<FileInfoItem> results = syncAvailableFiles.Where(syncAvailableFile => syncAvailableFile.IsSetToSyncToLocalCache);

			foreach (var fileInfo in results)
			{
				string fileFolderAndName = _syncAppFileUtility.GetFileInSpecialSyncAppFolderSubDir(SpecialSyncAppFolders.CacheRoot, fileInfo.FileType, fileInfo.ObjectId);
				// Data and metadata share one base path and differ only by extension.
				fileInfo.LocalDataFilePath = fileFolderAndName + FileLocalCacheModel.FileDataExtension;
				fileInfo.LocalMetadataFilePath = fileFolderAndName + FileLocalCacheModel.FileMetadataExtension;
			}

			return results;
		}

		/// <summary>
		/// Gets the path where sync files are stored in the file system. 
		/// </summary>
		public string SyncCacheRootPath
		{
			get { return _syncAppFileUtility.GetSpecialSyncAppFolder(SpecialSyncAppFolders.CacheRoot, false); }
		}
	}
}
