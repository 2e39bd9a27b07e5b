/*
 * Drives the sync screen: it listens to the device state tracker and to both sync models (device
 * sync and offline cache sync), works out whether a device command may run, and raises change
 * notifications for the bound status text and progress. Full sync, device clean, file upload,
 * decompression, measurement export and offline cache backup or restore each start a model call
 * that takes a completion callback. That callback clears busy state, shows queued errors or a
 * success message, and refreshes bindings. When a device becomes active, an automatic full sync or
 * a file list refresh starts; when it is lost, the web session is closed.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.ImportExport;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.UI.Command;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Marked as an injected singleton; the event subscriptions made in the constructor stay in
    /// place until OnDispose removes them.
    /// </summary>
    [InjectedSingleton]
    public class SyncProcessViewModel : ViewModelBase, ISyncProcessViewModel
    {
        /// <summary>
        /// The two flags below read the logger's enabled levels once, at type initialization, so
        /// the guarded log calls do not see later level changes.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        private readonly ISyncDeviceStateTracker _deviceStateTracker;
        private readonly ISyncOptionsModel _syncOptionsModel;
        private readonly IDeviceFileLoader _deviceFileLoader;
        private readonly ISyncModel _syncModel;
        private readonly ISyncStatusBuilder _syncStatusBuilder;
        private readonly ITimedSyncDialogShower _timedSyncDialogShower;
        private readonly ISyncDialogShower _syncDialogShower;
        private readonly ISyncErrorViewShower _syncErrorViewShower;
        private readonly ISyncWebServiceModel _syncWebServiceModel;
        private readonly IFileImportExportOptionProvider _fileImportExportOptionProvider;
        private readonly ISyncExportMeasurementsModel _syncExportMeasurementsModel;
        private readonly IRegistrationViewModel _registrationViewModel;
        private readonly IHelpDocShower _helpDocShower;
        private readonly IDeviceCleanModel _deviceCleanModel;
        private readonly IOfflineCacheSyncModel _offlineCacheSyncModel;
        private readonly IAppQuitRequestTracker _appQuitRequestTracker;
        private readonly IOfflineModeModel _offlineModeModel;

        /// <summary>
        /// Stores every dependency and subscribes to change events straight away, so the instance
        /// reacts to device and sync changes from construction on.
        /// </summary>
        public SyncProcessViewModel(ISyncDeviceStateTracker deviceStateTracker, ISyncOptionsModel syncOptionsModel,
            IDeviceFileLoader deviceFileLoader, ISyncModel syncModel, ISyncStatusBuilder syncStatusBuilder,
            ITimedSyncDialogShower timedSyncDialogShower, ISyncDialogShower syncDialogShower,
            ISyncErrorViewShower syncErrorViewShower, ISyncWebServiceModel syncWebServiceModel, IFileImportExportOptionProvider fileImportExportOptionProvider,
            ISyncExportMeasurementsModel syncExportMeasurementsModel, IRegistrationViewModel registrationViewModel,
            IHelpDocShower helpDocShower, IDeviceCleanModel deviceCleanModel,
            IOfflineCacheSyncModel offlineCacheSyncModel, IAppQuitRequestTracker appQuitRequestTracker,
            IOfflineModeModel offlineModeModel)
        {
            _deviceStateTracker = deviceStateTracker;
            _syncOptionsModel = syncOptionsModel;
            _deviceFileLoader = deviceFileLoader;
            _syncModel = syncModel;
            _syncStatusBuilder = syncStatusBuilder;
            _timedSyncDialogShower = timedSyncDialogShower;
            _syncDialogShower = syncDialogShower;
            _syncErrorViewShower = syncErrorViewShower;
            _syncWebServiceModel = syncWebServiceModel;
            _fileImportExportOptionProvider = fileImportExportOptionProvider;
            _syncExportMeasurementsModel = syncExportMeasurementsModel;
            _registrationViewModel = registrationViewModel;
            _helpDocShower = helpDocShower;
            _deviceCleanModel = deviceCleanModel;
            _offlineCacheSyncModel = offlineCacheSyncModel;
            _appQuitRequestTracker = appQuitRequestTracker;
            _offlineModeModel = offlineModeModel;

            RegisterListeners();
        }

        #region Listeners

        /// <summary>
        /// Both sync models share one handler because they report progress through the same
        /// property names; OnDispose must remove exactly these three subscriptions.
        /// </summary>
        private void RegisterListeners()
        {
            _deviceStateTracker.PropertyChanged += OnDeviceStateTrackerPropertyChanged;
            _syncModel.PropertyChanged += OnSyncModelPropertyChanged;
            _offlineCacheSyncModel.PropertyChanged += OnSyncModelPropertyChanged;
        }

        /// <summary>
        /// Removes the same three subscriptions made in RegisterListeners; otherwise the event
        /// sources keep referencing this instance through their handlers.
        /// </summary>
        protected override void OnDispose()
        {
            _deviceStateTracker.PropertyChanged -= OnDeviceStateTrackerPropertyChanged;
            _syncModel.PropertyChanged -= OnSyncModelPropertyChanged;
            _offlineCacheSyncModel.PropertyChanged -= OnSyncModelPropertyChanged;
        }

        /// <summary>
        /// A change in whether a device is active can start a sync or close the web session through
        /// CheckForActiveDevice; a calibration change only affects command enablement and status.
        /// </summary>
        private void OnDeviceStateTrackerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DeviceStateTrackerProperties.HasActiveDevice)
            {
                if (IsLogDebugEnabled)
                {
                    Log.Debug("Checking whether can begin sync process after active device change ...");
                }

                CheckForActiveDevice();
            }
            else if (e.PropertyName == DeviceStateTrackerProperties.IsActiveDeviceCalibrating)
            {
                NotifyIsDeviceCommandPossibleChanged();
            }
        }

        /// <summary>
        /// Receives events from both sync models; the literal names must match the properties the
        /// models raise, or these refreshes never happen.
        /// </summary>
        private void OnSyncModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSyncInProgress")
            {
                NotifyIsDeviceCommandPossibleChanged();
            }
            else if (e.PropertyName == "CurrentSyncStatus")
            {
                NotifySyncStatusChanged();
            }
        }

        #endregion // Listeners

        #region Bound properties

        /// <summary>
        /// Gets whether the application is requested to sync at startup via a command-line argument.
        /// </summary>
        public bool WasAutoSyncRequestedByStartupArg { get; set; }

        /// <summary>
        /// Gets whether the application is requested to show <see cref="SyncSettingsDialog"/> at startup via a command-line argument.
        /// </summary>
        public bool WasSettingsViewRequestedByStartupArg { get; set; }

        /// <summary>
        /// Gets whether sync is in progress.
        /// Returns false if currently loading from device or exporting.
        /// </summary>
        public bool IsSyncInProgress
        {
            // True while either the device sync or the offline cache sync is running.
            get { return _syncModel.IsSyncInProgress || _offlineCacheSyncModel.IsSyncInProgress; }
        }

        /// <summary>
        /// Gets whether the sync process can be triggered.
        /// </summary>
        public bool IsDeviceCommandPossible
        {
            // Example: an active, non-calibrating device with an export running gives false, which
            // disables every command whose CanExecute goes through CanSync.
            get { return HasActiveDevice && !_deviceStateTracker.IsActiveDeviceCalibrating && !IsDeviceCommandInProgress; }
        }

        /// <summary>
        /// Gets whether a device command is running.
        /// </summary>
        public bool IsDeviceCommandInProgress
        {
            get {
                // Combines three kinds of busy work: a running sync, a clean, upload or decompress
                // tracked by IsProcessingDeviceCommand, and a measurement export.
                return IsSyncInProgress || IsProcessingDeviceCommand || _syncExportMeasurementsModel.IsExportingMeasurements;
            }
        }

        /// <summary>
        /// Gets the sync status without including the device name.
        /// </summary>
        public string SyncStatus
        {
            get { return GetSyncStatus(false); }
        }

        /// <summary>
        /// Gets the sync status with including the device name.
        /// </summary>
        public string SyncStatusDetailed
        {
            get { return GetSyncStatus(true); }
        }

        /// <summary>
        /// Gets whether file download progress controls should be shown.
        /// </summary>
        public bool ShowFileDownloadProgress
        {
            get { return _syncModel.ShowFileDownloadProgress || _offlineCacheSyncModel.ShowFileDownloadProgress; }
        }

        /// <summary>
        /// Gets the file currently being downloaded.
        /// </summary>
        public FileInfoItem CurrentlyDownloadingFile
        {
            get
            {
                // If the device sync shows download progress, its file is returned; otherwise the
                // offline cache model's file is returned.
                return (_syncModel.ShowFileDownloadProgress) ? _syncModel.CurrentlyDownloadingFile
                    : _offlineCacheSyncModel.CurrentlyDownloadingFile;
            }
        }

        /// <summary>
        /// Gets the status text of the measurement export.
        /// </summary>
        public string ExportMatchesStatus
        {
            get
            {
                return (_syncExportMeasurementsModel.IsExportingMeasurements) ? Resources.SyncSettingsViewModel_ExportMatchesInProgress
                    : Resources.SyncSettingsViewModel_ExportMatches;
            }
        }

        #endregion // Bound properties

        /// <summary>
        /// Checks three cases in order: during a sync, the busy model's current status; with no
        /// active device, a fixed no-device text; otherwise, last-sync text built from the stored
        /// time. Only the first two cases are wrapped in the status label when
        /// prependDeviceStatusLabel is true, so both properties return the same last-sync text.
        /// </summary>
        private string GetSyncStatus(bool prependDeviceStatusLabel)
        {
            string statusMessage;
            if (IsSyncInProgress)
            {
                // When both models are busy, the device sync status wins.
                statusMessage = (_syncModel.IsSyncInProgress) ? _syncModel.CurrentSyncStatus : _offlineCacheSyncModel.CurrentSyncStatus;
                return (prependDeviceStatusLabel) ? string.Format(Resources.SyncProcessViewModel_Status, statusMessage) : statusMessage;
            }

            if (!HasActiveDevice)
            {
                statusMessage = Resources.SyncProcessViewModel_NoDeviceStatus;
                return (prependDeviceStatusLabel) ? string.Format(Resources.SyncProcessViewModel_Status, statusMessage) : statusMessage;
            }

            // Reached only when a device is active, so ActiveDeviceOptions is looked up for a
            // known device ID.
            string timeAgoString = _syncStatusBuilder.BuildStatus(ActiveDeviceOptions.LastSuccessfulSyncDateTime);
            return string.Format(Resources.SyncProcessViewModel_LastSync, timeAgoString);
        }

        /// <summary>
        /// Looks up the options on every read, so it always follows the current ActiveDeviceId.
        /// </summary>
        private IDeviceSyncOptionSet ActiveDeviceOptions
        {
            get { return _syncOptionsModel.GetDeviceOptions(ActiveDeviceId); }
        }

        /// <summary>
        /// Gets the device serial number of the active device if the device is connected.
        /// </summary>
        private string ActiveDeviceId
        {
            get{ return _deviceStateTracker.ActiveDeviceId; }
        }

        /// <summary>
        /// Gets a command which attempts to erase the Capsure career in the active device.
        /// </summary>
        public ICommand CleanDeviceCommand
        {
            // Created on first read and reused afterwards; the same lazy pattern is used by the
            // other command properties.
            get { return _cleanDeviceCommand ?? (_cleanDeviceCommand = new RelayCommand(BeginCleanDevice, CanCleanDevice)); }
        }
        private ICommand _cleanDeviceCommand;

        /// <summary>
        /// Clean uses the same condition as sync: a device is active, not calibrating, and nothing
        /// is busy.
        /// </summary>
        private bool CanCleanDevice()
        {
            return CanSync();
        }

        /// <summary>
        /// Busy flag for clean, upload and decompress; every write re-raises the enablement and
        /// status notifications so bound commands update their enabled state.
        /// </summary>
        private bool IsProcessingDeviceCommand
        {
            get { return _isProcessingDeviceCommand; }
            set
            {
                _isProcessingDeviceCommand = value;
                NotifyIsDeviceCommandPossibleChanged();
            }
        }
        private bool _isProcessingDeviceCommand;

        /// <summary>
        /// Sets the busy flag before the asynchronous clean starts so no other command can begin;
        /// EndCleanDevice clears it.
        /// </summary>
        private void BeginCleanDevice()
        {
            IsProcessingDeviceCommand = true;
            _deviceCleanModel.CleanDevice(ActiveDeviceId, EndCleanDevice);
        }

        private void EndCleanDevice()
        {
            IsProcessingDeviceCommand = false;
            // Only a value equal to true counts as cleaned. After a clean, the file list is
            // refreshed only if no other command has become busy in the meantime.
            if (_deviceCleanModel.WasDeviceCleanedByLastRequest == true && IsDeviceCommandPossible)
            {
                if (IsLogInfoEnabled)
                {
                    Log.Info("Refreshing file list after device clean ...");
                }

                BeginFileInfoSync();
            }
        }

        /// <summary>
        /// Gets a command which transfers a user-selected file to device.
        /// </summary>
        public ICommand UploadFileCommand
        {
            get { return _uploadFileCommand ?? (_uploadFileCommand = new RelayCommand(UploadFile, CanUploadFile)); }
        }
        private ICommand _uploadFileCommand;

        private bool CanUploadFile()
        {
            return CanSync();
        }

        private void UploadFile()
        {
            IsProcessingDeviceCommand = true;
            // If the loader reports false, the upload did not start, so the busy flag is reset
            // here instead of waiting for the completion callback.
            if (!_deviceFileLoader.BeginUploadUserSelectedFile(OnFileUploadCompleted))
            {
                IsProcessingDeviceCommand = false;
            }
        }

        private void OnFileUploadCompleted()
        {
            IsProcessingDeviceCommand = false;
            // Queued errors or warnings take precedence over the success message, so only one of
            // the two dialogs appears.
            if (_syncErrorViewShower.HasErrorsOrWarningsToShow)
            {
                _syncErrorViewShower.ShowErrorView();
            }
            else
            {
                _timedSyncDialogShower.ShowTopMostMessageDialog("File Upload",
                    "Finished uploading file.", MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Gets a command which uncompresses a user-selected file for later use on the device.
        /// </summary>
        public ICommand DecompressFileCommand
        {
            get { return _decompressFileCommand ?? (_decompressFileCommand = new RelayCommand(DecompressFile)); }
        }
        private ICommand _decompressFileCommand;

        /// <summary>
        /// Runs synchronously and restores the previous flag value instead of clearing it, so a
        /// decompress run while another command is busy leaves that command's busy state intact.
        /// </summary>
        private void DecompressFile()
        {
            var wasProcessingDeviceCommand = IsProcessingDeviceCommand;
            IsProcessingDeviceCommand = true;
            _deviceFileLoader.DecompressUserSelectedFile();
            IsProcessingDeviceCommand = wasProcessingDeviceCommand;
        }

        /// <summary>
        /// Gets a command which attempts to perform a full sync.
        /// </summary>
        public ICommand SyncCommand
        {
            get { return _syncCommand ?? (_syncCommand = new RelayCommand(BeginSync, CanSync)); }
        }
        private ICommand _syncCommand;

        private bool CanSync()
        {
            return IsDeviceCommandPossible;
        }

        /// <summary>
        /// The lambda runs only if the offline mode check lets the sync feature proceed. Working
        /// offline is disabled and quitting is suspended while the sync runs; OnSyncCompleted
        /// undoes both, so these calls must stay paired.
        /// </summary>
        private void BeginSync()
        {
            _offlineModeModel.CheckOfflineModeForFeature(OfflineModeFeatures.Sync, true, () =>
            {
                _offlineModeModel.IsWorkingOfflineAvailable = false;
                _appQuitRequestTracker.SuspendQuit();
                CloseOpenDialogs();
                _syncModel.BeginFullSync(OnSyncCompleted);
            });
        }

        private void OnSyncCompleted()
        {
            // Only a fully successful result updates the last-sync time. It is keyed by the device
            // that was synced, not the current active device, which may have changed.
            if (_syncModel.LastSyncResult == SyncResults.FinishedWithSuccess)
            {
                _syncOptionsModel.SaveLastSuccessfulSyncDateTime(_syncModel.LastSyncDeviceId, DateTime.Now);
            }

            // Resumed for every result, including failures, to balance the SuspendQuit call in
            // BeginSync.
            _appQuitRequestTracker.ResumeQuit();
            _offlineModeModel.IsWorkingOfflineAvailable = true;
            ShowErrorsAndNotifySyncStatus();
        }

        /// <summary>
        /// Refreshes the file list and export without a full sync; unlike BeginSync, it skips the
        /// offline mode check and does not suspend quitting.
        /// </summary>
        private void BeginFileInfoSync()
        {
            _offlineModeModel.IsWorkingOfflineAvailable = false;
            CloseOpenDialogs();
            _syncModel.BeginFileInfoSyncAndExport(OnFileInfoSyncCompleted);
        }

        private void OnFileInfoSyncCompleted()
        {
            _offlineModeModel.IsWorkingOfflineAvailable = true;
            if (_syncErrorViewShower.HasErrorsOrWarningsToShow)
            {
                _syncErrorViewShower.ShowErrorView();
            }

            // Re-raises enablement and status so the commands reflect the finished refresh.
            NotifyIsDeviceCommandPossibleChanged();
        }

        /// <summary>
        /// Gets a command which exports measurements to cxf.
        /// </summary>
        public ICommand ExportMeasurementsCommand
        {
            get { return _exportMeasurementsCommand ?? (_exportMeasurementsCommand = new RelayCommand(ExportMeasurements, CanSync)); }
        }
        private ICommand _exportMeasurementsCommand;

        /// <summary>
        /// Asks for a .cxf target path. A cancelled dialog (null result) or a null path returns
        /// without exporting; otherwise the export label is raised right after BeginExport so it
        /// switches to its in-progress text.
        /// </summary>
        private void ExportMeasurements()
        {
            string fileTypeFilter = _fileImportExportOptionProvider.GetFileTypeFilter(Resources.SyncProcessViewModel_CxfDescription, ".cxf");
            var result = _timedSyncDialogShower.ShowTopMostFileSaveDialog(Resources.SyncProcessViewModel_ExportMeasurementTitle,
                fileTypeFilter, Resources.SyncProcessViewModel_CxfDefaultName);
            if (result == null)
            {
                return;
            }

            string filePath = result.FilePath;
            if (filePath != null)
            {
                _syncExportMeasurementsModel.BeginExport(ActiveDeviceId, filePath, OnExportCompleted);
                NotifyPropertyChanged(SyncSettingsViewModelProperties.ExportMatchesStatus);
            }
        }

        /// <summary>
        /// Sets the export label back to its idle text and refreshes command enablement, then shows
        /// any errors the export queued.
        /// </summary>
        private void OnExportCompleted()
        {
            NotifyPropertyChanged(SyncSettingsViewModelProperties.ExportMatchesStatus);
            NotifyPropertyChanged(SyncProcessViewModelProperties.IsDeviceCommandPossible);
            if (_syncErrorViewShower.HasErrorsOrWarningsToShow)
            {
                _syncErrorViewShower.ShowErrorView();
            }
        }
        
        /// <summary>
        /// Gets a command which attempts to back up the offline cache.
        /// </summary>
        public ICommand BackUpOfflineCacheCommand
        {
            get { return _backUpOfflineCacheCommand ?? (_backUpOfflineCacheCommand = new RelayCommand(BackUpOfflineCache, CanSync)); }
        }
        private ICommand _backUpOfflineCacheCommand;

        /// <summary>
        /// Backup goes through the offline mode check, while restore below starts directly;
        /// BeginCacheSync receives true for backup and false for restore.
        /// </summary>
        private void BackUpOfflineCache()
        {
            _offlineModeModel.CheckOfflineModeForFeature(OfflineModeFeatures.BackUpFileCache, true, () =>
            {
                _offlineCacheSyncModel.BeginCacheSync(true, EndBackUpOfflineCache);
            });
        }

        private void EndBackUpOfflineCache()
        {
            OnOfflineCacheCommandCompleted(true);
        }

        /// <summary>
        /// Gets a command which attempts to restore the offline cache.
        /// </summary>
        public ICommand RestoreOfflineCacheCommand
        {
            get { return _restoreOfflineCacheCommand ?? (_restoreOfflineCacheCommand = new RelayCommand(RestoreOfflineCache, CanSync)); }
        }
        private ICommand _restoreOfflineCacheCommand;

        private void RestoreOfflineCache()
        {
            _offlineCacheSyncModel.BeginCacheSync(false, EndRestoreOfflineCache);
        }

        private void EndRestoreOfflineCache()
        {
            OnOfflineCacheCommandCompleted(false);
        }

        private void OnOfflineCacheCommandCompleted(bool isBackup)
        {
            // A success prompt appears only when the cache sync succeeded and no errors or
            // warnings are queued; in every case, errors are then shown and the status bindings
            // refreshed.
            if (_offlineCacheSyncModel.LastSyncResult == SyncResults.FinishedWithSuccess && !_syncErrorViewShower.HasErrorsOrWarningsToShow)
            {
                string successTitle = (isBackup) ? Resources.SyncProcessViewModel_OfflineCacheBackupSuccessPromptTitle
                    : Resources.SyncProcessViewModel_OfflineCacheRestoreSuccessPromptTitle;
                string successMessage = (isBackup) ? Resources.SyncProcessViewModel_OfflineCacheBackupSuccessPromptMessage
                    : Resources.SyncProcessViewModel_OfflineCacheRestoreSuccessPromptMessage;

                _timedSyncDialogShower.ShowTopMostMessageDialog(successTitle, successMessage, MessageBoxImage.Asterisk);
            }

            ShowErrorsAndNotifySyncStatus();
        }
        
        /// <summary>
        /// Gets a command which shows help for the app.
        /// </summary>
        public ICommand HelpCommand
        {
            get { return _helpCommand ?? (_helpCommand = new RelayCommand(Help)); }
        }
        private ICommand _helpCommand;

        private void Help()
        {
            _helpDocShower.ShowHelp();
        }

        /// <summary>
        /// Gets a command which shows <see cref="IRegistrationView"/>
        /// </summary>
        public ICommand RegisterCommand
        {
            // Passed through from the registration view model, which defines the command's action
            // and enablement.
            get { return _registrationViewModel.RegisterCommand; }
        }

        private void ShowErrorsAndNotifySyncStatus()
    	{
    		if (_syncErrorViewShower.HasErrorsOrWarningsToShow)
    		{
    			_syncErrorViewShower.ShowErrorView();
    		}

    		NotifySyncStatusChanged();
    	}

        /// <summary>
        /// Called when the active device changes. If commands are possible, the device sync starts.
        /// Otherwise, the online session is closed when no device is active and the sync model does
        /// not report that it expects a disconnection; enablement is refreshed either way.
        /// </summary>
        public void CheckForActiveDevice()
        {
            if (IsDeviceCommandPossible)
            {
                BeginSyncOnDeviceConnection();
            }
            else
            {
                if (!HasActiveDevice && !_syncModel.IsExpectingDeviceDisconnection)
                {
                    if (IsLogInfoEnabled)
                    {
                        Log.Info("Device is no longer available, so the associated online session will be closed");
                    }

                    _syncWebServiceModel.BeginCloseCurrentSession();
                }

                NotifyIsDeviceCommandPossibleChanged();
            }
        }

        private void BeginSyncOnDeviceConnection()
        {
            // The startup-argument request is used once: it is cleared before the sync starts, so
            // a later reconnection depends only on the saved auto-sync option.
            if (_syncOptionsModel.ShouldAutoSyncAtDeviceConnection || WasAutoSyncRequestedByStartupArg)
            {
                if (IsLogInfoEnabled)
                {
                    Log.Info("Device has become available, so starting full sync automatically");
                }

                WasAutoSyncRequestedByStartupArg = false;
                BeginSync();
            }
            else
            {
                if (IsLogInfoEnabled)
                {
                    Log.Info("Device has become available, but sync is not set to be automatic. Refreshing file list only ...");
                }

                BeginFileInfoSync();
            }
        }

        /// <summary>
        /// Gets whether the app is aware of a device connection, even if the device has become briefly disconnected.
        /// </summary>
        private bool HasActiveDevice
        {
            get { return _deviceStateTracker.HasActiveDeviceId; }
        }

        /// <summary>
        /// Only the error view is hidden before a sync or file refresh begins.
        /// </summary>
        private void CloseOpenDialogs()
        {
            _syncDialogShower.HideErrorView();
        }

        /// <summary>
        /// Raises the three enablement properties together, then the status texts, because they all
        /// depend on the sync and busy state.
        /// </summary>
        private void NotifyIsDeviceCommandPossibleChanged()
        {
            NotifyPropertyChanged(SyncProcessViewModelProperties.IsSyncInProgress);
            NotifyPropertyChanged(SyncProcessViewModelProperties.IsDeviceCommandPossible);
            NotifyPropertyChanged(SyncProcessViewModelProperties.IsDeviceCommandInProgress);
            NotifySyncStatusChanged();
        }

        /// <summary>
        /// Raises both status variants and the download progress pair, all of which read the
        /// current sync state.
        /// </summary>
        private void NotifySyncStatusChanged()
        {
            NotifyPropertyChanged(SyncProcessViewModelProperties.SyncStatus);
            NotifyPropertyChanged(SyncProcessViewModelProperties.SyncStatusDetailed);
            NotifyPropertyChanged(SyncProcessViewModelProperties.ShowFileDownloadProgress);
            NotifyPropertyChanged(SyncProcessViewModelProperties.CurrentlyDownloadingFile);
        }
    }
}
