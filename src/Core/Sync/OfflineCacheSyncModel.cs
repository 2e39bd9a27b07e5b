/*
 * Runs an offline cache sync as a chain of callbacks, in one of two directions chosen by isBackup.
 * A backup asks for a save path, runs a full file info sync, downloads the needed files from the
 * sync service, refreshes the local cached files list and compresses the cache folder into the
 * chosen archive. A restore asks for an open path, extracts the archive beside the cache root,
 * resets authorized file IDs and runs a full file info sync to load what was extracted. Each step
 * sets CurrentSyncStep, which drives the status text and change notifications. The cancel, failure
 * and success paths all end in EndSync, which returns the step to NotStarted and starts the
 * caller's end action.
 */
using System;
using System.ComponentModel;
using System.Linq;
using WelroLio.Core.Compression;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.UI;
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class OfflineCacheSyncModel : BaseSyncModel, IOfflineCacheSyncModel
    {
        #region Fields

        private readonly IFileInfoSyncModel _fileInfoSyncModel;
        private readonly ISyncDownloadModel _syncDownloadModel;
        private readonly IFolderCompressor _folderCompressor;
        private readonly IOfflineCacheSyncDialogShower _dialogShower;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly ISyncDownloadInfoUtility _syncDownloadInfoUtility;
        private readonly IOfflineCacheFileInfoMerger _offlineCacheFileInfoMerger;
        private readonly IOfflineCacheFolderArchiveProcessor _offlineCacheFolderArchiveProcessor;

        /// <summary>
        /// Archive path chosen in the prompt for the current run; ReadArchive or WriteArchive reads
        /// it again later in the chain, so it must not change while a sync is running.
        /// </summary>
        private string _syncArchiveFilePath;
        /// <summary>
        /// Backing field of CurrentSyncStep; assign through the property so that status
        /// notifications are raised.
        /// </summary>
        private SyncSteps _currentSyncStep;
        private readonly IFileUtility _fileUtility;
        private readonly IDeviceFileRightsModel _deviceFileRightsModel;

        #endregion

        #region Constructor

        public OfflineCacheSyncModel(ISyncDeviceStateTracker deviceStateTracker,
            ISimpleDelegateHolder delegateHolder, ISyncErrorCollector syncErrorCollector,
            IFileInfoSyncModel fileInfoSyncModel, ISyncDownloadModel syncDownloadModel,
            IFolderCompressor folderCompressor, IOfflineCacheSyncDialogShower dialogShower,
            IDispatcherWrapper dispatcherWrapper, ISyncDownloadInfoUtility syncDownloadInfoUtility,
            IOfflineCacheFileInfoMerger offlineCacheFileInfoMerger,
            IOfflineCacheFolderArchiveProcessor offlineCacheFolderArchiveProcessor,
            IFileUtility fileUtility,
            IDeviceFileRightsModel deviceFileRightsModel)
            : base(deviceStateTracker, delegateHolder, syncErrorCollector)
        {
            _fileInfoSyncModel = fileInfoSyncModel;
            _syncDownloadModel = syncDownloadModel;
            _folderCompressor = folderCompressor;
            _dialogShower = dialogShower;
            _dispatcherWrapper = dispatcherWrapper;
            _syncDownloadInfoUtility = syncDownloadInfoUtility;
            _offlineCacheFileInfoMerger = offlineCacheFileInfoMerger;
            _offlineCacheFolderArchiveProcessor = offlineCacheFolderArchiveProcessor;
            _fileUtility = fileUtility;
            _deviceFileRightsModel = deviceFileRightsModel;

            // Every property change of the file info model re-raises this model's status
            // notifications, which is how its progress text reaches bindings on this model;
            // OnDispose removes the handler.
            RegisterListeners();
        }

        #endregion

        #region Methods

        #region Initialization and Shutdown

        private void RegisterListeners()
        {
            _fileInfoSyncModel.PropertyChanged += OnFileInfoSyncModelPropertyChanged;
        }

        protected override void OnDispose()
        {
            _fileInfoSyncModel.PropertyChanged -= OnFileInfoSyncModelPropertyChanged;
        }

        #endregion

        #region End-to-end cache sync

        /// <summary>
        /// Ignores which property changed, since IsSyncInProgress and CurrentSyncStatus both read
        /// from the file info model.
        /// </summary>
        private void OnFileInfoSyncModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifySyncStatusChanged();
        }

        /// <summary>
        /// Entry point for both directions: true writes an archive and false reads one.
        /// syncEndAction is handed to BeginSync and is the action that EndSync later pops and
        /// starts.
        /// </summary>
        public void BeginCacheSync(bool isBackup, Action syncEndAction)
        {
            BeginSync(syncEndAction, () =>
                                         {
                                             if (IsLogInfoEnabled)
                                             {
                                                 Log.Info("--------- Starting FILE CACHE SYNC ---------");
                                             }

                                             // Clearing before the prompt means that a cancelled
                                             // or failed run does not start with OfflineCacheSync
                                             // errors left over from an earlier run.
                                             _syncErrorCollector.ClearAndCollectErrorsFor(
                                                 SyncErrorGroupTypes.OfflineCacheSync);

                                             ShowArchiveFilePrompt(isBackup);
                                         }
                );
        }

        /// <summary>
        /// The prompt step is set before the dialog is shown, so IsSyncInProgress and
        /// LastSyncResult notifications fire at the start of the run.
        /// </summary>
        private void ShowArchiveFilePrompt(bool isBackup)
        {
            CurrentSyncStep = SyncSteps.ShowArchivePathPrompt;

            if (isBackup)
            {
                ShowSaveArchivePrompt();
            }
            else
            {
                ShowOpenArchivePrompt();
            }
        }

        private void ShowSaveArchivePrompt()
        {
            // A null path is taken as the dialog closing without a choice and cancels the run;
            // otherwise the path is kept for WriteArchive at the end of the backup chain.
            _syncArchiveFilePath = _dispatcherWrapper.SafeDispatch(_dialogShower.GetSaveCacheArchiveFilePath);

            if (_syncArchiveFilePath == null)
            {
                CancelSync();
                return;
            }

            SyncFileInfo();
        }

        private void ShowOpenArchivePrompt()
        {
            // A chosen path leads straight to ReadArchive, with no file info sync or download
            // first.
            _syncArchiveFilePath = _dispatcherWrapper.SafeDispatch(_dialogShower.GetOpenCacheArchiveFilePath);

            if (_syncArchiveFilePath == null)
            {
                CancelSync();
                return;
            }

            ReadArchive();
        }

        /// <summary>
        /// Cancelled is set before EndSync, so its log line and the LastSyncResult notification
        /// carry that result.
        /// </summary>
        private void CancelSync()
        {
            LastSyncResult = SyncResults.Cancelled;
            EndSync();
        }

        #region Stage 1 - Sync file info

        private void SyncFileInfo()
        {
            // CanContinueSync is checked only here, on the backup path after the save prompt
            // returns.
            if (!CanContinueSync())
            {
                return;
            }

            CurrentSyncStep = SyncSteps.SyncFileInfo;
            // BeginDownloadFiles runs as the completion callback of the full file info sync.
            _fileInfoSyncModel.BeginSync(FileInfoSyncTypes.FullFileInfoSync, BeginDownloadFiles);
        }

        #endregion

        #region Stage 3 - Download files

        private void BeginDownloadFiles()
        {
            CurrentSyncStep = SyncSteps.DownloadFilesFromOnline;

            // The merger runs first so that the list from GetFilesToDownload reflects the next
            // sync actions it sets for this device.
            _offlineCacheFileInfoMerger.UpdateNextSyncActionForCacheDownload(SyncDeviceId);
            var filesToDownload = _syncDownloadInfoUtility.GetFilesToDownload(SyncDeviceId);

            if (IsLogInfoEnabled)
            {
                // Count() enumerates the sequence just for this log line, and only when info
                // logging is on.
                Log.InfoFormat("Downloading {0} file(s) from sync service ...", filesToDownload.Count());
            }

            _syncDownloadModel.BeginFileDownloads(filesToDownload, EndDownloadFiles);
        }

        private void EndDownloadFiles()
        {
            // Update the local cached files list over again after downloading list from sync service
            _fileInfoSyncModel.UpdateLocalCachedFilesList(SyncDeviceId);
            // Runs after the refresh in the same callback, so compression starts from the updated
            // cached files list.
            WriteArchive();
        }

        #endregion

        #region Stage 4 - Read archive

        private void ReadArchive()
        {
            CurrentSyncStep = SyncSteps.ReadArchive;
            // Extracts into the parent of the cache root rather than into the root itself; with a
            // cache root of C:\Data\Cache the archive is extracted into C:\Data.
            string directory = _fileUtility.GetParentFullPath(_syncDownloadInfoUtility.SyncCacheRootPath);
            _folderCompressor.BeginDecompress(_syncArchiveFilePath, directory, EndReadArchive);
        }

        private void EndReadArchive(bool wasSuccess)
        {
            // A failed extraction adds a general error, so SetStatusAndEndSync reports
            // FinishedWithError; the rights reset and the file info sync are skipped.
            if (!wasSuccess)
            {
                _syncErrorCollector.AddGeneralError(Properties.Resources.OfflineCacheSyncModel_ErrorReadingArchive);
                SetStatusAndEndSync();
                return;
            }

            // Reset authorized file IDs so that files that are used for syncing get the default answer on the next full info sync
            _deviceFileRightsModel.ResetAuthorizedFileIds();

            // Full file info sync to read the archive metadata and ensure everything is ready to go
            _fileInfoSyncModel.BeginSync(FileInfoSyncTypes.FullFileInfoSync, SetStatusAndEndSync);
        }

        #endregion

        #region Stage 6 - Write Archive

        private void WriteArchive()
        {
            CurrentSyncStep = SyncSteps.WriteArchive;
            // Compresses the whole cache root into the chosen archive, passing the archive
            // processor to the compressor; EndWriteArchive receives the success flag.
            _folderCompressor.BeginCompress(_syncDownloadInfoUtility.SyncCacheRootPath, _syncArchiveFilePath,
                                            _offlineCacheFolderArchiveProcessor, EndWriteArchive);
        }

        private void EndWriteArchive(bool wasSuccess)
        {
            // A failure still goes through SetStatusAndEndSync; the added error is what turns the
            // result into FinishedWithError.
            if (!wasSuccess)
            {
                _syncErrorCollector.AddGeneralError(Properties.Resources.OfflineCacheSyncModel_ErrorWritingArchive);
            }

            SetStatusAndEndSync();
        }

        private void SetStatusAndEndSync()
        {
            // The result depends only on the collector: any error it holds, from any stage, gives
            // FinishedWithError.
            LastSyncResult = _syncErrorCollector.HasErrors ? SyncResults.FinishedWithError : SyncResults.FinishedWithSuccess;
            EndSync();
        }

        #endregion

        protected override void EndSync()
        {
            if (IsLogInfoEnabled)
            {
                Log.InfoFormat("--------- Ending FILE CACHE SYNC with status of [{0}] ---------", LastSyncResult);
            }

            // Resetting to NotStarted raises the IsSyncInProgress and LastSyncResult
            // notifications, so bindings see the result that was set just before.
            CurrentSyncStep = SyncSteps.NotStarted;

            // We're only here after pushing a pre-action, which is SyncEndAction
            var syncEndAction = PopSyncEndAction();
            // Popped after the step reset, so the caller's action sees IsSyncInProgress as false
            // unless the file info model is still syncing.
            DelegateHelper.BeginInvoke(syncEndAction);
        }

        #endregion

        #region Properties

        private bool IsFileInfoSyncInProgress
        {
            get { return _fileInfoSyncModel.IsSyncInProgress; }
        }

        public override bool IsSyncInProgress
        {
            // True while any offline cache step is active, and also while the file info model
            // syncs on its own with this model at NotStarted.
            get { return IsFileInfoSyncInProgress || CurrentSyncStep != SyncSteps.NotStarted; }
        }

        private SyncSteps CurrentSyncStep
        {
            get { return _currentSyncStep; }
            set
            {
                // Every assignment notifies, even when the value is unchanged.
                _currentSyncStep = value;
                NotifySyncStatusChanged();
            }
        }

        private void NotifySyncStatusChanged()
        {
            // Raised only at the start and end of a run; the intermediate steps raise only
            // CurrentSyncStatus.
            if (CurrentSyncStep == SyncSteps.ShowArchivePathPrompt || CurrentSyncStep == SyncSteps.NotStarted)
            {
                // The LastSyncResult and IsSyncInProgress bindings
                // are only used for the 2 sync tasks that show a prompt
                // for the archive path
                NotifyPropertyChanged("IsSyncInProgress");
                NotifyPropertyChanged("LastSyncResult");
            }

            NotifyPropertyChanged("CurrentSyncStatus");
        }

        public override string CurrentSyncStatus
        {
            get
            {
                switch (CurrentSyncStep)
                {
                    case SyncSteps.NotStarted:
                        // At NotStarted, shows the file info model's status while that model is
                        // syncing; otherwise there is no status text.
                        return IsFileInfoSyncInProgress ? _fileInfoSyncModel.CurrentSyncStatus : null;

                    case SyncSteps.ShowArchivePathPrompt:
                        return Properties.Resources.SyncModel_WaitingForUserInput;

                    case SyncSteps.SyncFileInfo:
                        // Falls back to a generic processing text while the file info model has no
                        // status of its own.
                        return _fileInfoSyncModel.CurrentSyncStatus ?? Properties.Resources.FileInfoSyncModel_ProcessingProgress;

                    case SyncSteps.DownloadFilesFromOnline:
                        // When the download model has no current file, the generic online
                        // communication text is shown instead of a file name.
                        if (_syncDownloadModel.CurrentFile != null)
                        {
                            return string.Format(Properties.Resources.SyncModel_DownloadingFile,
                                                 _syncDownloadModel.CurrentFile.NameAndVersion);
                        }
                        else
                        {
                            return Properties.Resources.SyncModel_OnlineCommProgress;
                        }

                    case SyncSteps.WriteArchive:
                        return Properties.Resources.OfflineSyncModel_WritingArchive;

                    case SyncSteps.ReadArchive:
                        return Properties.Resources.OfflineSyncModel_ReadingArchive;

                    default:
                        // Reached only for a value outside the declared SyncSteps members.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public bool ShowFileDownloadProgress
        {
            // True only during the download step; CurrentlyDownloadingFile reads the download
            // model whatever the step is.
            get { return CurrentSyncStep == SyncSteps.DownloadFilesFromOnline; }
        }

        public FileInfoItem CurrentlyDownloadingFile
        {
            get { return _syncDownloadModel.CurrentFile; }
        }

        #endregion

        #region Nested enumerations

        /// <summary>
        /// NotStarted must stay the zero value, because it is the default of _currentSyncStep and
        /// makes a new instance read as idle.
        /// </summary>
        private enum SyncSteps
        {
            NotStarted = 0,
            ShowArchivePathPrompt,
            SyncFileInfo,
            DownloadFilesFromOnline,
            WriteArchive,
            ReadArchive
        }

        #endregion

        #endregion
    }
}
