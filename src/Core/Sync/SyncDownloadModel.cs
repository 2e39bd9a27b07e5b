using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Compression;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;
using WelroLio.Core.Web;
using WelroLio.Capsure.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Downloads files one at a time and writes each to the local cache. Metadata is written only
    /// once the data file exists. When the sequence runs out, the stored end action runs.
    /// </summary>
    [InjectedSingleton]
    public class SyncDownloadModel : ViewModelBase, ISyncDownloadModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        private const int MaxDownloadRetries = 2;
        private const int MaxDownloadRetryDelayMs = 1000;

        private readonly IFileLocalCacheModel _fileLocalCacheModel;
        private readonly IWebFileDownloader _webFileDownloader;
        private readonly ISimpleDelegateHolder _delegateHolder;
        private readonly IFileDataCompressor _fileDataCompressor;
        private readonly ISyncErrorCollector _syncErrorCollector;
        private readonly IRetryCountKeeper<object> _retryCountKeeper;

        private bool _isDownloading;
        private IEnumerator<FileInfoItem> _fileInfoEnumerator;
        private readonly object _lockObject = new object();

        private FileInfoItem _currentFile;

        public SyncDownloadModel(
            IFileLocalCacheModel fileLocalCacheModel,
            IWebFileDownloader webFileDownloader,
            ISimpleDelegateHolder delegateHolder,
            IFileDataCompressor fileDataCompressor,
            ISyncErrorCollector syncErrorCollector,
            IDeviceSyncOptionsModel deviceSyncOptionsModel,
            IRetryCountKeeper<object> retryCountKeeper)
        {
            _fileLocalCacheModel = fileLocalCacheModel;
            _webFileDownloader = webFileDownloader;
            _delegateHolder = delegateHolder;
            _fileDataCompressor = fileDataCompressor;
            _syncErrorCollector = syncErrorCollector;
            _retryCountKeeper = retryCountKeeper;

            // The timeout is copied once, so later changes to the option do not reach the
            // downloader.
            _webFileDownloader.BufferReadTimeoutMs = deviceSyncOptionsModel.WebFileDownloadReadTimeoutMs;

            RegisterListeners();

            ConfigureRetryCountKeeper();
        }

        private void RegisterListeners()
        {
            _webFileDownloader.WebFileDownloadProgress += OnDownloadProgressChanged;
            _webFileDownloader.WebFileDownloadCompleted += OnDownloadDataCompleted;
        }

        private void ConfigureRetryCountKeeper()
        {
            _retryCountKeeper.MaxRetries = MaxDownloadRetries;
            _retryCountKeeper.RetryDelayMs = MaxDownloadRetryDelayMs;
        }

        protected override void OnDispose()
        {
            _webFileDownloader.WebFileDownloadProgress -= OnDownloadProgressChanged;
            _webFileDownloader.WebFileDownloadCompleted -= OnDownloadDataCompleted;
        }

        /// <summary>
        /// Can be static because it touches only the FileInfoItem that DownloadCurrentFile passed
        /// as UserState.
        /// </summary>
        private static void OnDownloadProgressChanged(object sender, WebFileDownloadProgressEventArgs e)
        {
            var fileInfo = (FileInfoItem)e.UserState;
            fileInfo.BytesReceivedLength = e.BytesReceivedLength;
        }

        private void OnDownloadDataCompleted(object sender, WebFileDownloadCompletedEventArgs e)
        {
            var fileInfo = (FileInfoItem)e.UserState;
            var error = e.Error;

            if (error != null)
            {
                RetryOrFailAfterExc(fileInfo, "Got an error downloading file", error, DownloadCurrentFile, FailCurrentFileAndDownloadNext);
                return;
            }

            var bytes = e.BytesReceived;
            // On a size mismatch the error is recorded, the cache files are removed and the next
            // file starts, with no retry.
            if (fileInfo.ByteLength == bytes.Length)
            {
                if (IsLogDebugEnabled)
                {
                    Log.DebugFormat("Downloaded {0} bytes as expected, writing data file [{1}] to disk ...",
                        bytes.Length, fileInfo);
                }

                try
                {
                    _fileDataCompressor.CompressAndWriteBytesToFile(bytes, fileInfo.LocalDataFilePath, fileInfo.IsCompressed);
                }
                catch (Exception exc)
                {
                    RetryOrFailAfterExc(fileInfo, "Got an error writing downloaded file", exc, DownloadCurrentFile, FailCurrentFileAndDownloadNext);
                    return;
                }
            }
            else
            {
                if (IsLogErrorEnabled)
                {
                    Log.ErrorFormat("Downloaded {0} bytes, but {1} were expected for file [{2}]. Did not write to disk.",
                        bytes.Length, fileInfo.ByteLength, fileInfo);
                }

                _syncErrorCollector.AddFileSizeDownloadError(fileInfo.Name);
                DeleteLocalCacheFiles(fileInfo);
            }

            // Reached after a good write or a size mismatch. Metadata for this file is written by
            // FinishPreviousFileDownload, and only if its data file exists.
            DownloadNextFile();
        }

        private void DeleteLocalCacheFiles(FileInfoItem fileInfo)
        {
            _fileLocalCacheModel.DeleteLocalCacheFiles(fileInfo);
        }

        private void RetryOrFailAfterExc(FileInfoItem fileInfo, string logMessage, Exception exc, Action retryAction, Action failAction)
        {
            // The key is the type name, so one failure count covers every file in the run rather
            // than one count per file.
            var retryCountKeeperKey = GetType().Name;
            int retryCount;
            var maxReached = _retryCountKeeper.RecordFailure(retryCountKeeperKey, out retryCount);

            if (IsLogErrorEnabled)
            {
                Log.ErrorFormat("{0} [{1}] (attempt #{2}):{3}{4}", logMessage, fileInfo.FileUrl,
                    retryCount, Environment.NewLine, exc);
            }

            // A download error is recorded only once the maximum is reached. Earlier failures are
            // only logged.
            if (maxReached)
            {
                _syncErrorCollector.AddFileDownloadError(fileInfo.Name, exc.Message);
            }

            // The keeper either retries the current file or fails it and moves on to the next one.
            _retryCountKeeper.RetryOrFail(retryCountKeeperKey, retryAction, failAction);
        }

        public void BeginFileDownloads(IEnumerable<FileInfoItem> fileInfos, Action downloadEndAction)
        {
            lock (_lockObject)
            {
                // The lock ensures two concurrent callers cannot both start. The second one
                // throws.
                if (_isDownloading)
                {
                    throw new ApplicationException("Should not start downloads again.");
                }

                _isDownloading = true;
            }

            // Pushed before the first download so EndDownload can pop it even when the list is
            // empty.
            _delegateHolder.PushDelegate(this, downloadEndAction);

            _fileInfoEnumerator = fileInfos.GetEnumerator();
            DownloadNextFile();
        }

        public FileInfoItem CurrentFile
        {
            get { return _currentFile; }
            private set
            {
                _currentFile = value;
                NotifyPropertyChanged("CurrentFile");
            }
        }

        /// <summary>
        /// The current file's cache files are removed first, so FinishPreviousFileDownload finds no
        /// data file and writes no metadata for it.
        /// </summary>
        private void FailCurrentFileAndDownloadNext()
        {
            var currentFile = CurrentFile;
            if (currentFile != null)
            {
                DeleteLocalCacheFiles(currentFile);
            }

            DownloadNextFile();
        }

        private void DownloadNextFile()
        {
            // Must run before MoveNext, because it finalizes CurrentFile, which still refers to
            // the file just finished.
            FinishPreviousFileDownload();

            if (_fileInfoEnumerator.MoveNext())
            {
                DownloadCurrentFile();
            }
            else
            {
                if (IsLogInfoEnabled)
                {
                    Log.Info("All files downloaded.");
                }

                EndDownload();
            }
        }

        private void DownloadCurrentFile()
        {
            var fileInfo = _fileInfoEnumerator.Current;

            if (IsLogInfoEnabled)
            {
                Log.InfoFormat("Downloading file [{0}] from [{1}] ...", fileInfo, fileInfo.FileUrl);
            }

            CurrentFile = fileInfo;

            try
            {
                _webFileDownloader.BeginDownloadData(fileInfo.FileUrl, fileInfo);
            }
            catch (Exception exc)
            {
                RetryOrFailAfterExc(fileInfo, "Got an error starting download of file", exc, DownloadCurrentFile, FailCurrentFileAndDownloadNext);
            }
        }

        /// <summary>
        /// Writes metadata and sets IsInLocalCache only when the data file is on disk. A missing
        /// data file leaves the item marked as not cached.
        /// </summary>
        private void FinishPreviousFileDownload()
        {
            var fileInfo = CurrentFile;
            if (fileInfo != null)
            {
                var fileExists = _fileLocalCacheModel.DoesDataFileExist(fileInfo);
                if (!fileExists)
                {
                    if (IsLogDebugEnabled)
                    {
                        Log.DebugFormat("Not writing metadata for file [{0}], because its data file is missing.", fileInfo);
                    }

                    return;
                }

                if (IsLogDebugEnabled)
                {
                    Log.DebugFormat("Completed download of data file [{0}], writing metadata to disk ...", fileInfo);
                }

                _fileLocalCacheModel.WriteFileInfoToFile(fileInfo.LocalMetadataFilePath, fileInfo.OnlineCachedResponseObject);
                fileInfo.IsInLocalCache = true;
            }
        }

        private void EndDownload()
        {
            // Cleared so the next run's first FinishPreviousFileDownload does not finalize this
            // run's last file again.
            CurrentFile = null;

            lock (_lockObject)
            {
                _isDownloading = false;
            }

            // The flag is cleared before the end action runs, so that action may start a new run.
            _delegateHolder.PopAndBeginAction(this);
        }
    }
}
