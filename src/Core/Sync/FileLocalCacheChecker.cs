using System;
using System.Collections.Generic;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class FileLocalCacheChecker : IFileLocalCacheChecker
    {
        private readonly ISyncFileDataCompressor _syncFileDataCompressor;
        private readonly IFileInfoMerger _fileInfoMerger;
        private readonly ISyncExportMeasurementsModel _syncExportMeasurementsModel;

        public FileLocalCacheChecker(
            ISyncFileDataCompressor syncFileDataCompressor,
            IFileInfoMerger fileInfoMerger,
            ISyncExportMeasurementsModel syncExportMeasurementsModel)
        {
            _syncFileDataCompressor = syncFileDataCompressor;
            _fileInfoMerger = fileInfoMerger;
            _syncExportMeasurementsModel = syncExportMeasurementsModel;
        }

        /// <summary>
        /// Local files are checked first and synchronously. endAction is handed only to the fan
        /// deck examination, so completion is signalled from there.
        /// </summary>
        public void ExamineLocalCachedFiles(string deviceId, IEnumerable<FileInfoItem> updateFiles, Action endAction)
        {
            ExamineLocalFilesForUpload(updateFiles);
            _syncExportMeasurementsModel.ExamineMeasurementFanDecks(deviceId, endAction);
        }

        /// <summary>
        /// For each compressed file to be synced from the local cache to the device, this method checks
        /// that its data can be read, and otherwise marks it to be downloaded to the cache again.
        /// </summary>
        /// <param name="updateFiles">The list of files to check.</param>
        private void ExamineLocalFilesForUpload(IEnumerable<FileInfoItem> updateFiles)
        {
            foreach (var file in updateFiles)
            {
                // Only compressed files bound for the device are read here. Every other file keeps
                // its action unchanged.
                if (file.NextSyncAction == FileSyncActions.SyncFromLocalCacheToDevice && file.IsCompressed)
                {
                    var bytes = _syncFileDataCompressor.ReadBytesFromFile(file);

                    // A null result means the cached data cannot be read, so the file is fetched
                    // into the cache again instead of being uploaded.
                    if (bytes == null)
                    {
                        _fileInfoMerger.SetFileToDownloadToCache(file);
                    }
                }
            }
        }
    }
}
