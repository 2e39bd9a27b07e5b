/*
 * Runs a full device sync as a chain of asynchronous steps, each started with the next step's
 * method as its completion callback: lock screen, sync image, file info sync, cache check,
 * downloads, measurement export, user confirmation, file updates, optional reboot, device file ID
 * sync, enabling uploads, settings, further updates, device file info sync, clock and unlock.
 * CurrentSyncStep records the running step. Its changes, plus progress events from three child
 * models, raise property notifications that are read through CurrentSyncStatus. EndSync derives
 * LastSyncResult from the collected errors and the user's choice, then invokes the stored end
 * action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync {
    /// <summary>
    /// Builds the full sync on the inherited BeginSync, SyncDeviceId, CanContinueSync and error
    /// collector, and also starts standalone file info syncs that never touch CurrentSyncStep.
    /// </summary>
    [InjectedSingleton]
    public class SyncModel : BaseSyncModel, ISyncModel {
        private readonly IFileInfoSyncAndExportMeasModel _fileInfoSyncAndExportMeasModel;
        private readonly IFileInfoModel _fileInfoModel;
        private readonly ISyncDownloadModel _syncDownloadModel;
        private readonly ISyncDeviceFileUpdateModel _syncDeviceFileUpdateModel;
        private readonly ISyncDeviceFileEnableModel _syncDeviceFileEnableModel;
        private readonly ISyncDeviceSettingsUpdateModel _syncDeviceSettingsUpdateModel;
        private readonly ISyncDownloadInfoUtility _syncDownloadInfoUtility;
        private readonly ISyncDeviceCommandSender _syncDeviceCommandSender;
        private readonly IFileLocalCacheChecker _fileLocalCacheChecker;
        private readonly ISyncConfirmPromptModel _syncConfirmPromptModel;
        /// <summary>
        /// May be null; BeginDownloadFiles checks it before asking for extra files to be flagged.
        /// </summary>
        private IAdditionalFileDownloadRequester _additionalFileDownloadRequester;
        /// <summary>
        /// Set only when the user declines at the confirm prompt, and reset at the start of each
        /// full sync so that a previous decline does not turn the next result into Cancelled.
        /// </summary>
        private bool _wasSyncCancelled = false;
        /// <summary>
        /// Created through AllFilesUpdated; holds the files updated in the before-settings phase,
        /// and the after-settings files are appended later.
        /// </summary>
        private List<FileInfoItem> _allFilesUpdated;
        /// <summary>
        /// Steps in the order the full sync runs them, apart from NotStarted, which means no full
        /// sync is running. Every member needs a case in CurrentSyncStatus or that getter throws.
        /// </summary>
        private enum SyncSteps {
            NotStarted,
            LockDeviceScreen,
            SetSyncImage,
            SyncFileInfo,
            CheckLocalCachedFiles,
            DownloadFilesFromOnline,
            ExportAutoMeasurements,
            ShowFileUpdateList,
            UpdateFilesOnDeviceBeforeSettings,
            RebootDevice,
            SyncDeviceFileInfoAfterUpdate,
            EnableUploadedFiles,
            ApplyDeviceSettings,
            UpdateFilesOnDeviceAfterSettings,
            SyncDeviceFileInfo,
            SetDeviceClock,
            UnlockDeviceScreen
        }
        /// <summary>
        /// Written only through CurrentSyncStep so that each change raises notifications.
        /// </summary>
        private SyncSteps _currentSyncStep;

        public SyncModel(ISyncDeviceStateTracker deviceStateTracker, IFileInfoSyncAndExportMeasModel fileInfoSyncAndExportMeasModel,
            IFileInfoModel fileInfoModel, ISyncDownloadModel syncDownloadModel, ISyncDeviceFileUpdateModel syncDeviceFileUpdateModel,
            ISyncDeviceFileEnableModel syncDeviceFileEnableModel, ISyncDeviceSettingsUpdateModel syncDeviceSettingsUpdateModel,
            ISyncErrorCollector syncErrorCollector, ISyncDownloadInfoUtility syncDownloadInfoUtility, ISimpleDelegateHolder delegateHolder,
            ISyncDeviceCommandSender syncDeviceCommandSender, IFileLocalCacheChecker fileLocalCacheChecker, ISyncConfirmPromptModel syncConfirmPromptModel,
            IAppPluginLoader appPluginLoader)
            : base(deviceStateTracker, delegateHolder, syncErrorCollector) {
            _fileInfoSyncAndExportMeasModel = fileInfoSyncAndExportMeasModel;
            _fileInfoModel = fileInfoModel;
            _syncDownloadModel = syncDownloadModel;
            _syncDeviceFileUpdateModel = syncDeviceFileUpdateModel;
            _syncDeviceFileEnableModel = syncDeviceFileEnableModel;
            _syncDeviceSettingsUpdateModel = syncDeviceSettingsUpdateModel;
            _syncDownloadInfoUtility = syncDownloadInfoUtility;
            _syncDeviceCommandSender = syncDeviceCommandSender;
            _fileLocalCacheChecker = fileLocalCacheChecker;
            _syncConfirmPromptModel = syncConfirmPromptModel;
            _additionalFileDownloadRequester = appPluginLoader.LoadSingleOptionalPluginInstance<IAdditionalFileDownloadRequester>();
            // Subscribes to three child models here; OnDispose removes the same three handlers.
            RegisterListeners();
        }

        private void RegisterListeners() {
            _fileInfoSyncAndExportMeasModel.PropertyChanged += OnFileInfoSyncModelPropertyChanged;
            _syncDownloadModel.PropertyChanged += OnSyncDownloadModelPropertyChanged;
            _syncDeviceFileUpdateModel.PropertyChanged += OnSyncDeviceFileUpdateModelPropertyChanged;
        }

        protected override void OnDispose() {
            _fileInfoSyncAndExportMeasModel.PropertyChanged -= OnFileInfoSyncModelPropertyChanged;
            _syncDownloadModel.PropertyChanged -= OnSyncDownloadModelPropertyChanged;
            _syncDeviceFileUpdateModel.PropertyChanged -= OnSyncDeviceFileUpdateModelPropertyChanged;
        }

        /// <summary>
        /// Any property change refreshes status, since this model's CurrentSyncStatus is shown
        /// during several steps and while a standalone file info sync runs.
        /// </summary>
        private void OnFileInfoSyncModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifySyncStatusChanged();
        }

        /// <summary>
        /// Only a change of the file being downloaded matters, because it feeds both the
        /// downloading status text and CurrentlyDownloadingFile.
        /// </summary>
        private void OnSyncDownloadModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "CurrentFile") {
                NotifySyncStatusChanged();
            }
        }

        private void OnSyncDeviceFileUpdateModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "CurrentSyncStatus") {
                NotifySyncStatusChanged();
            }
        }

        /// <summary>
        /// Starts a file info sync and export outside the full sync chain. CurrentSyncStep stays
        /// NotStarted, so progress shows through IsFileInfoSyncInProgress and the file info model's
        /// status, and errors are collected under the FileInfoSync group instead of FullSync.
        /// </summary>
        public void BeginFileInfoSyncAndExport(Action syncEndAction) {
            _syncErrorCollector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.FileInfoSync);
            _fileInfoSyncAndExportMeasModel.BeginSync(FileInfoSyncTypes.FullFileInfoSync, syncEndAction);
        }

        /// <summary>
        /// The end action and the start lambda go to the inherited BeginSync; EndSync later
        /// retrieves an end action with PopSyncEndAction and invokes it.
        /// </summary>
        public void BeginFullSync(Action syncEndAction) {
            BeginSync(syncEndAction, () => {
                if (IsLogInfoEnabled) {
                    Log.Info("--------- Starting FULL SYNC ---------");
                }
                _syncErrorCollector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.FullSync);
                // Cleared here so that only a decline during this sync can make the result
                // Cancelled.
                _wasSyncCancelled = false;
                LockScreenForDeviceSync();
            });
        }

        /// <summary>
        /// First step: setting LockDeviceScreen makes NotifySyncStatusChanged also announce
        /// IsSyncInProgress and LastSyncResult. CheckCommandSent receives the result of sending the
        /// lock command.
        /// </summary>
        private void LockScreenForDeviceSync() {
            CurrentSyncStep = SyncSteps.LockDeviceScreen;
            CheckCommandSent(_syncDeviceCommandSender.BeginLockScreenForDeviceSync(SyncDeviceId, () => SetSyncImage()));
        }

        /// <summary>
        /// From here on most steps begin by checking CanContinueSync, and return without starting
        /// the next step when it is false.
        /// </summary>
        private void SetSyncImage() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.SetSyncImage;
            CheckCommandSent(_syncDeviceCommandSender.BeginSetSyncImage(SyncDeviceId, SyncFileInfo));
        }

        private void SyncFileInfo() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.SyncFileInfo;
            _fileInfoSyncAndExportMeasModel.BeginSync(FileInfoSyncTypes.FileInfoSyncDuringFullSync, CheckLocalCachedFiles);
        }

        /// <summary>
        /// Gathers files needing an update on the device across every action group (Any), so the
        /// cache checker can examine their local copies before downloads are chosen.
        /// </summary>
        private void CheckLocalCachedFiles() {
            CurrentSyncStep = SyncSteps.CheckLocalCachedFiles;
            IEnumerable<FileInfoItem> allDeviceFilesThatRequireUpdate = _fileInfoModel.GetSyncFilesToBeUpdatedOnDevice(SyncDeviceId, FileSyncActionGroups.Any);
            _fileLocalCacheChecker.ExamineLocalCachedFiles(SyncDeviceId, allDeviceFilesThatRequireUpdate, BeginDownloadFiles);
        }

        /// <summary>
        /// The optional plugin flags extra files before GetFilesToDownload builds the list, so
        /// those files join this download pass.
        /// </summary>
        private void BeginDownloadFiles() {
            CurrentSyncStep = SyncSteps.DownloadFilesFromOnline;
            if (_additionalFileDownloadRequester != null) {
                _additionalFileDownloadRequester.FlagAdditionalFilesToDownload(SyncDeviceId);
            }
            IEnumerable<FileInfoItem> fileDownloadList = _syncDownloadInfoUtility.GetFilesToDownload(SyncDeviceId);
            if (IsLogInfoEnabled) {
                Log.InfoFormat("Downloading {0} file(s) from sync service ...", fileDownloadList.Count());
            }
            _syncDownloadModel.BeginFileDownloads(fileDownloadList, EndDownloadFiles);
        }

        /// <summary>
        /// Refreshes the cached file list first and only then recomputes next sync actions from
        /// that cache, so later steps work from the files just downloaded.
        /// </summary>
        private void EndDownloadFiles() {
            _fileInfoSyncAndExportMeasModel.UpdateLocalCachedFilesList(SyncDeviceId);
            _fileInfoSyncAndExportMeasModel.UpdateNextSyncActionBasedOnLocalCache(SyncDeviceId);
            ExportAutoMeasurements();
        }

        private void ExportAutoMeasurements() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.ExportAutoMeasurements;
            _fileInfoSyncAndExportMeasModel.BeginExportToConfiguredPath(SyncDeviceId, ShowFileUpdateList);
        }

        /// <summary>
        /// Waits on the user: confirming continues with UpdateFilesBeforeSettings, and declining
        /// goes to DeclineSync.
        /// </summary>
        private void ShowFileUpdateList() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.ShowFileUpdateList;
            _syncConfirmPromptModel.ConfirmContinueSyncWithUser(SyncDeviceId, UpdateFilesBeforeSettings, DeclineSync);
        }

        /// <summary>
        /// Skips every update, reboot, enable and settings step but still sets the clock and
        /// unlocks the screen. The result becomes Cancelled unless errors were collected.
        /// </summary>
        private void DeclineSync() {
            _wasSyncCancelled = true;
            SetDeviceClock();
        }

        private void UpdateFilesBeforeSettings() {
            UpdateFiles(SyncSteps.UpdateFilesOnDeviceBeforeSettings, FileSyncActionGroups.BeforeSettings, EndUpdateFilesBeforeSettings);
        }

        /// <summary>
        /// Shared by both update phases. It selects the device files in the given action group,
        /// logs their order and hands them to the file update model, which calls updateEndAction
        /// when done. BeforeSettings runs ahead of the reboot and settings, and AfterSettings runs
        /// after them.
        /// </summary>
        private void UpdateFiles(SyncSteps stepToSet, FileSyncActionGroups nextSyncActionGroup, Action updateEndAction) {
            if (!CanContinueSync()) return;
            CurrentSyncStep = stepToSet;
            IEnumerable<FileInfoItem> fileUpdateList = _fileInfoModel.GetSyncFilesToBeUpdatedOnDevice(SyncDeviceId, nextSyncActionGroup);
            if (IsLogInfoEnabled) {
                Log.InfoFormat("Updating {0} file(s) on device ...", fileUpdateList.Count());
            }
            LogFileInfoList("Will update files in the following order", fileUpdateList.ToList(), true, true);
            _syncDeviceFileUpdateModel.BeginFileUpdates(SyncDeviceId, fileUpdateList, updateEndAction);
        }

        private List<FileInfoItem> AllFilesUpdated {
            get {
                return _allFilesUpdated ?? (_allFilesUpdated = new List<FileInfoItem>());
            }
        }

        /// <summary>
        /// Clearing drops files left from an earlier full sync, so only this sync's before-settings
        /// updates decide whether to reboot.
        /// </summary>
        private void EndUpdateFilesBeforeSettings() {
            AllFilesUpdated.Clear();
            AllFilesUpdated.AddRange(_syncDeviceFileUpdateModel.LastFilesUpdated);
            RebootDevice();
        }

        /// <summary>
        /// Reboots only if a file updated before settings carries RebootAfterFirstUploadStep. The
        /// count is taken before the flags are reset, because the lazy Where would match nothing
        /// afterwards. For example, two flagged files log 2 and are both set to NoReboot before the
        /// reboot command goes out. With none, the method goes straight to the file ID sync.
        /// </summary>
        private void RebootDevice() {
            IEnumerable<FileInfoItem> updatedFilesRequiringReboot = AllFilesUpdated.Where(lastFileUpdated => lastFileUpdated.NextSyncRebootAction == FileSyncRebootActions.RebootAfterFirstUploadStep);
            int rebootFileCount = updatedFilesRequiringReboot.Count();
            if (rebootFileCount == 0) {
                if (IsLogInfoEnabled) {
                    Log.Info("Skipping reboot step because no files require it.");
                }
                UpdateSyncAvailableDeviceFileIds();
            }
            else {
                // The cancel check sits only in this branch; the no-reboot path relies on
                // UpdateSyncAvailableDeviceFileIds checking it.
                if (!CanContinueSync()) return;
                foreach (FileInfoItem fileInfoRequiringReboot in updatedFilesRequiringReboot) {
                    if (IsLogDebugEnabled) {
                        Log.DebugFormat("Clearing reboot flag from file [{0}] before rebooting device ...", fileInfoRequiringReboot);
                    }
                    fileInfoRequiringReboot.NextSyncRebootAction = FileSyncRebootActions.NoReboot;
                }
                if (IsLogInfoEnabled) {
                    Log.InfoFormat("Rebooting device because {0} updated file(s) require(s) it.", rebootFileCount);
                }
                CurrentSyncStep = SyncSteps.RebootDevice;
                CheckCommandSent(_syncDeviceCommandSender.BeginRebootDevice(SyncDeviceId, UpdateSyncAvailableDeviceFileIds));
            }
        }

        /// <summary>
        /// Syncs device file IDs only (DeviceFileIdSyncOnly) after the update and optional reboot,
        /// then continues with EnableUploadedFiles.
        /// </summary>
        private void UpdateSyncAvailableDeviceFileIds() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.SyncDeviceFileInfoAfterUpdate;
            _fileInfoSyncAndExportMeasModel.BeginSync(FileInfoSyncTypes.DeviceFileIdSyncOnly, EnableUploadedFiles);
        }

        private void EnableUploadedFiles() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.EnableUploadedFiles;
            // LastFilesUpdated still holds the before-settings updates at this point, filtered to
            // files that need enabling.
            IEnumerable<FileInfoItem> updatedFilesThatHaveBeenUploaded = _syncDeviceFileUpdateModel.LastFilesUpdated.Where(lastFileUpdated => lastFileUpdated.RequiresEnablingAfterSync);
            if (IsLogInfoEnabled) {
                Log.InfoFormat("Enabling {0} file(s) on device ...", updatedFilesThatHaveBeenUploaded.Count());
            }
            LogFileInfoList("Will enable files in the following order", updatedFilesThatHaveBeenUploaded.ToList(), false, true);
            _syncDeviceFileEnableModel.BeginFileUpdates(SyncDeviceId, updatedFilesThatHaveBeenUploaded, ApplySettings);
        }

        private void ApplySettings() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.ApplyDeviceSettings;
            // Selects settings-type files due for the device; UpdateFilesAfterSettings runs once
            // they are applied.
            IEnumerable<FileInfoItem> settingFilesAvailable = _fileInfoModel.GetSyncFilesToBeUpdatedOnDevice(SyncDeviceId, FileTypes.DeviceSettings);
            if (IsLogInfoEnabled) {
                Log.InfoFormat("Applying {0} settings file(s) to device ...", settingFilesAvailable.Count());
            }
            LogFileInfoList("Found the following setting file(s)", settingFilesAvailable.ToList(), false, false);
            _syncDeviceSettingsUpdateModel.BeginApplySettings(SyncDeviceId, settingFilesAvailable, UpdateFilesAfterSettings);
        }

        private void UpdateFilesAfterSettings() {
            UpdateFiles(SyncSteps.UpdateFilesOnDeviceAfterSettings, FileSyncActionGroups.AfterSettings, EndUpdateFilesAfterSettings);
        }

        private void EndUpdateFilesAfterSettings() {
            // Appends instead of clearing, so AllFilesUpdated ends up holding both phases'
            // updates.
            AllFilesUpdated.AddRange(_syncDeviceFileUpdateModel.LastFilesUpdated);
            SyncDeviceFileInfo();
        }

        private void SyncDeviceFileInfo() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.SyncDeviceFileInfo;
            // Device-side file info refresh only, done before the clock step.
            _fileInfoSyncAndExportMeasModel.BeginSync(FileInfoSyncTypes.DeviceFileInfoSyncOnly, SetDeviceClock);
        }

        /// <summary>
        /// Also reached straight from DeclineSync. It sends this machine's local DateTime.Now as
        /// the device time.
        /// </summary>
        private void SetDeviceClock() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.SetDeviceClock;
            CheckCommandSent(_syncDeviceCommandSender.BeginSendSetClockCommand(SyncDeviceId, DateTime.Now, UnlockScreenForDeviceSync));
        }

        private void UnlockScreenForDeviceSync() {
            if (!CanContinueSync()) return;
            CurrentSyncStep = SyncSteps.UnlockDeviceScreen;
            CheckCommandSent(_syncDeviceCommandSender.BeginUnlockScreenForDeviceSync(SyncDeviceId, EndSync));
        }

        /// <summary>
        /// The result is set before the step resets to NotStarted, because that reset raises the
        /// LastSyncResult notification and listeners must see the new value. The end action is
        /// popped after the reset, so it sees CurrentSyncStep as NotStarted.
        /// </summary>
        protected override void EndSync() {
            SetLastSyncResult();
            if (IsLogInfoEnabled) {
                Log.InfoFormat("--------- Ending FULL SYNC with status of [{0}] ---------", LastSyncResult);
            }
            CurrentSyncStep = SyncSteps.NotStarted;
            Action syncEndAction = PopSyncEndAction();
            DelegateHelper.BeginInvoke(syncEndAction);
        }

        /// <summary>
        /// Errors take precedence over cancellation: a declined sync with collected errors reports
        /// FinishedWithError. Without errors, a decline gives Cancelled and anything else gives
        /// FinishedWithSuccess.
        /// </summary>
        private void SetLastSyncResult() {
            if (_syncErrorCollector.HasErrors) {
                LastSyncResult = SyncResults.FinishedWithError;
            }
            else {
                LastSyncResult = _wasSyncCancelled ? SyncResults.Cancelled : SyncResults.FinishedWithSuccess;
            }
        }

        private bool IsFileInfoSyncInProgress {
            get {
                return _fileInfoSyncAndExportMeasModel.IsSyncInProgress;
            }
        }

        /// <summary>
        /// True while a standalone file info sync runs or while any full sync step other than
        /// NotStarted is active.
        /// </summary>
        public override bool IsSyncInProgress {
            get {
                return IsFileInfoSyncInProgress || CurrentSyncStep != SyncSteps.NotStarted;
            }
        }

        /// <summary>
        /// Every assignment raises notifications, even when the value is unchanged.
        /// </summary>
        private SyncSteps CurrentSyncStep {
            get { return _currentSyncStep; }
            set {
                _currentSyncStep = value;
                NotifySyncStatusChanged();
            }
        }

        /// <summary>
        /// IsSyncInProgress and LastSyncResult are raised only on entering LockDeviceScreen or
        /// NotStarted, where a full sync starts or ends. Status, the download flag and the current
        /// file are raised on every call.
        /// </summary>
        private void NotifySyncStatusChanged() {
            if (CurrentSyncStep == SyncSteps.LockDeviceScreen || CurrentSyncStep == SyncSteps.NotStarted) {
                NotifyPropertyChanged("IsSyncInProgress");
                NotifyPropertyChanged("LastSyncResult");
            }
            NotifyPropertyChanged("CurrentSyncStatus");
            NotifyPropertyChanged("ShowFileDownloadProgress");
            NotifyPropertyChanged("CurrentlyDownloadingFile");
        }

        /// <summary>
        /// Maps the running step to a status line. It prefers the active child model's own text and
        /// falls back to a generic string when that text is null. NotStarted gives null unless a
        /// standalone file info sync is running.
        /// </summary>
        public override string CurrentSyncStatus {
            get {
                switch (CurrentSyncStep) {
                    case SyncSteps.NotStarted:
                        return IsFileInfoSyncInProgress ? _fileInfoSyncAndExportMeasModel.CurrentSyncStatus : null;
                    case SyncSteps.SyncFileInfo:
                    case SyncSteps.ExportAutoMeasurements:
                    case SyncSteps.SyncDeviceFileInfoAfterUpdate:
                    case SyncSteps.SyncDeviceFileInfo:
                        return _fileInfoSyncAndExportMeasModel.CurrentSyncStatus ?? Resources.FileInfoSyncModel_ProcessingProgress;
                    case SyncSteps.CheckLocalCachedFiles:
                        return Resources.FileInfoSyncModel_ProcessingProgress;
                    case SyncSteps.DownloadFilesFromOnline:
                        // While a file downloads, its NameAndVersion fills the
                        // SyncModel_DownloadingFile format; when CurrentFile is null between
                        // files, the generic online status is shown.
                        return _syncDownloadModel.CurrentFile != null ? string.Format(Resources.SyncModel_DownloadingFile, _syncDownloadModel.CurrentFile.NameAndVersion) : Resources.SyncModel_OnlineCommProgress;
                    case SyncSteps.ShowFileUpdateList:
                        return Resources.SyncModel_WaitingForUserInput;
                    case SyncSteps.LockDeviceScreen:
                    case SyncSteps.SetSyncImage:
                    case SyncSteps.ApplyDeviceSettings:
                    case SyncSteps.SetDeviceClock:
                    case SyncSteps.UnlockDeviceScreen:
                        return Resources.SyncModel_DeviceCommProgress;
                    case SyncSteps.UpdateFilesOnDeviceBeforeSettings:
                    case SyncSteps.UpdateFilesOnDeviceAfterSettings:
                        return _syncDeviceFileUpdateModel.CurrentSyncStatus ?? Resources.SyncModel_DeviceCommProgress;
                    case SyncSteps.EnableUploadedFiles:
                        return _syncDeviceFileEnableModel.CurrentSyncStatus ?? Resources.SyncModel_DeviceCommProgress;
                    case SyncSteps.RebootDevice:
                        return Resources.SyncModel_RebootingDevice;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The file info model's last result, which is separate from the full sync's
        /// LastSyncResult.
        /// </summary>
        public SyncResults LastFileInfoSyncResult {
            get {
                return _fileInfoSyncAndExportMeasModel.LastSyncResult;
            }
        }

        public string LastSyncDeviceId {
            get {
                return SyncDeviceId;
            }
        }

        /// <summary>
        /// True only during the download step, and notified with every status change.
        /// </summary>
        public bool ShowFileDownloadProgress {
            get {
                return CurrentSyncStep == SyncSteps.DownloadFilesFromOnline;
            }
        }

        public FileInfoItem CurrentlyDownloadingFile {
            get {
                return _syncDownloadModel.CurrentFile;
            }
        }

        /// <summary>
        /// True only during a sync, and only while the file update model or the command sender is
        /// processing a device reboot.
        /// </summary>
        public bool IsExpectingDeviceDisconnection {
            get {
                return IsSyncInProgress && (_syncDeviceFileUpdateModel.IsProcessingDeviceReboot || _syncDeviceCommandSender.IsProcessingDeviceReboot);
            }
        }
    }
}
