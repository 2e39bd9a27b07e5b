using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;
using WelroLio.UI.Command;


namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// ViewModel to support the CapSure SyncTray application.
    /// </summary>
    [InjectedSingleton]
    public class SyncSettingsViewModel : ViewModelDispatcherBase<ISyncSettingsControl>, ISyncSettingsViewModel
    {
        #region Constants

        /// <summary>
        /// Shown for storage, serial number and firmware whenever no device is available.
        /// </summary>
        public const string EmptyPlaceholderText = "--";

        /// <summary>
        /// Name of the XRD commands attribute used by the device for how much file storage space is available.
        /// </summary>
        private const string FreeDiskSpaceAttributeName = "FreeDiskSpace";

        #endregion Constants


        #region Fields

        private readonly ISyncDeviceStateTracker _deviceStateTracker;
        private readonly ISyncProcessViewModel _syncProcessViewModel;
        private readonly ISyncOptionsModel _syncOptionsModel;
        private readonly ISyncDialogShower _syncDialogShower;
        private readonly IFileInfoModel _fileInfoModel;
        private readonly IImageCache _imageCache;
        private readonly IImageUtility _imageUtility;
        private readonly IProcessUtility _processUtility;
        private readonly ICapsureUIConfigurationPlugin _uiConfiguration;

        /// <summary>
        /// The last IsSyncInProgress value seen, so that repeated notifications are ignored.
        /// </summary>
        private bool? _lastIsSyncInProgress;

        private ICommand _syncCommand;
        private ICommand _saveSettingsCommand;
        private ICommand _cancelSettingsCommand;
        private ICommand _buyCommand;
        private ObservableCollection<FileInfoItem> _observableFanDecks;

        #endregion Fields


        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public SyncSettingsViewModel(ISyncDeviceStateTracker deviceStateTracker, ISyncProcessViewModel syncProcessViewModel,
            ISyncOptionsModel syncOptionsModel, IDispatcherWrapper dispatcherWrapper, ISyncDialogShower syncDialogShower,
            IFileInfoModel fileInfoModel, IImageCache imageCache, IImageUtility imageUtility, IProcessUtility processUtility,
            IAppPluginLoader appPluginLoader) : base(dispatcherWrapper)
        {
            _deviceStateTracker = deviceStateTracker;
            _syncProcessViewModel = syncProcessViewModel;
            _syncOptionsModel = syncOptionsModel;
            _syncDialogShower = syncDialogShower;
            _fileInfoModel = fileInfoModel;
            _imageCache = imageCache;
            _imageUtility = imageUtility;
            _processUtility = processUtility;
            // The plugin is loaded once, so help availability and button wording stay fixed for
            // the lifetime of this singleton.
            _uiConfiguration = appPluginLoader.LoadSinglePluginInstance<ICapsureUIConfigurationPlugin>();

            RegisterListeners();
        }

        /// <summary>
        /// Register any necessary listeners.
        /// </summary>
        private void RegisterListeners()
        {
            _deviceStateTracker.PropertyChanged += OnDeviceStateTrackerPropertyChanged;
            _deviceStateTracker.DeviceStateChanged += OnDeviceStateChanged;
            _syncProcessViewModel.PropertyChanged += OnSyncProcessViewModelPropertyChanged;
            _fileInfoModel.SyncAvailableFilesUpdated += OnSyncAvailableFilesUpdated;
        }

        /// <summary>
        /// Any dispose that needs to be run on the UI thread should be implemented here.
        /// </summary>
        /// <remarks>
        /// <para>If you override this method, call the base implementation first, thus letting it do the disposing first.</para>
        /// </remarks>
        protected override void OnDispose()
        {
            base.OnDispose();

            _deviceStateTracker.PropertyChanged -= OnDeviceStateTrackerPropertyChanged;
            _deviceStateTracker.DeviceStateChanged -= OnDeviceStateChanged;
            _syncProcessViewModel.PropertyChanged -= OnSyncProcessViewModelPropertyChanged;
            _fileInfoModel.SyncAvailableFilesUpdated -= OnSyncAvailableFilesUpdated;
        }

        #endregion Construction


        #region Event Handlers

        /// <summary>
        /// Event handler for the _syncProcessViewModel.PropertyChanged event.
        /// </summary>
        private void OnSyncProcessViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SyncProcessViewModelProperties.IsSyncInProgress)
            {
                bool currentIsSyncInProgress = _syncProcessViewModel.IsSyncInProgress;
                // A null last value never equals a bool, so the first notification always acts.
                // The process view model raises IsSyncInProgress on many unrelated changes, which
                // is why repeats are filtered.
                if (_lastIsSyncInProgress == currentIsSyncInProgress)
                {
                    // Skip if flag hasn't changed since last time (see below)
                    return;
                }
                _lastIsSyncInProgress = currentIsSyncInProgress;

                if (currentIsSyncInProgress == true)
                {
                    CheckAndBeginViewAction(View, () => ((ISyncProgressAnimationView) View).StartProgressAnimation());
                }
                else
                {
                    // When a sync ends, stop the animation, rebuild the fan deck list, and refresh
                    // every binding.
                    CheckAndBeginViewAction(View, () => ((ISyncProgressAnimationView) View).StopProgressAnimation());
                    ReloadFanDecks();
                    NotifyAllPublicPropertiesChanged();
                    // The return value is discarded; this call only logs the byte count found
                    // after the sync.
                    GetStorageAvailable(true);
                }
                ForceCommandCanExecuteCheck();
            }
            else if (e.PropertyName == SyncProcessViewModelProperties.SyncStatus)
            {
                NotifySyncStatusChanged();
            }
            else if (e.PropertyName == SyncProcessViewModelProperties.IsDeviceCommandPossible)
            {
                // Device info is re-read whenever command availability changes, which includes
                // device connection changes.
                NotifyPropertyChanged("StorageAvailable");
                NotifyPropertyChanged("SerialNumber");
                NotifyPropertyChanged("FirmwareVersion");
                ForceCommandCanExecuteCheck();
            }
        }

        /// <summary>
        /// In addition to the standard CommandManager.InvalidateRequerySuggested call, we also need to tell this view's bound
        /// command controls to re-evaluate their IsEnabled states.
        /// </summary>
        private void ForceCommandCanExecuteCheck()
        {
            // IsDeviceUIEnabled is raised before the base requery, so bound controls re-read
            // enablement together with CanExecute.
            NotifyPropertyChanged("IsDeviceUIEnabled");
            base.ForceCommandCanExecuteCheck();
        }

        /// <summary>
        /// Send property change notifications for all sync status vars.
        /// </summary>
        private void NotifySyncStatusChanged()
        {
            NotifyPropertyChanged("IsDeviceUIEnabled");
            NotifyPropertyChanged("IsSyncInProgress");
            NotifyPropertyChanged("SyncStatus");
            NotifyPropertyChanged("ShowFileDownloadProgress");
            NotifyPropertyChanged("CurrentlyDownloadingFile");
        }

        /// <summary>
        /// Event handler for the _deviceStateTracker.PropertyChanged event.
        /// </summary>
        private void OnDeviceStateTrackerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DeviceStateTrackerProperties.HasActiveDevice)
            {
                // Get the controls ready to display the device tab, because we have an attached active device
                //
                if (HasActiveDevice)
                {
                    // The id is remembered so that after a disconnection, that device's saved
                    // settings can be reloaded, dropping unsaved edits.
                    LastActiveDeviceId = ActiveDeviceId;
                    NotifyAllPublicPropertiesChanged();
                    // Returns before ReloadFanDecks, so the fan deck list is not rebuilt at this
                    // point.
                    return;
                }
                // LastActiveDeviceId is never cleared, so every later disconnection reloads the
                // last device's settings. With no active device, ReloadFanDecks leaves the list
                // empty.
                if (!String.IsNullOrEmpty(LastActiveDeviceId))
                {
                    // Need to reload previous device's settings
                    //
                    ReloadSettings(true, LastActiveDeviceId);
                }
                ReloadFanDecks();
            }
        }

        #endregion Event Handlers


        #region Event Handlers

        /// <summary>
        /// Event handler for the _deviceStateTracker.DeviceStateChanged event.
        /// </summary>
        private void OnDeviceStateChanged()
        {
            NotifyAllPublicPropertiesChanged();
        }

        /// <summary>
        /// Event handler for when main window has loaded.
        /// </summary>
        protected override void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (HasActiveDevice)
            {
                LastActiveDeviceId = ActiveDeviceId;

                // A sync may already be running before the view loads. Recording the flag here
                // keeps the next identical notification from restarting the animation.
                bool currentIsSyncInProgress = _syncProcessViewModel.IsSyncInProgress;
                _lastIsSyncInProgress = currentIsSyncInProgress;

                if (currentIsSyncInProgress)
                {
                    CheckAndBeginViewAction(View, () => ((ISyncProgressAnimationView) View).StartProgressAnimation());
                }
            }
        }

        #endregion Event Handlers


        #region ISyncSettingsViewModel Members

        #region Commands

        /// <summary>
        /// Sync command.
        /// </summary>
        public ICommand SyncCommand
        {
            get { return _syncCommand ?? (_syncCommand = new RelayCommand(Sync, CanSync)); }
        }

        /// <summary>
        /// Determines whether the SyncCommand can currently be executed.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        private Boolean CanSync()
        {
            // Defer to the state tracker
            //
            return _syncProcessViewModel.SyncCommand.CanExecute(null);
        }

        /// <summary>
        /// Execute the SyncCommand.
        /// </summary>
        private void Sync()
        {
            // Sync gets launched from SettingsView if the user hits "Sync Now" from the
            // Settings dialog, so this should not call NotifyAllPublicPropertiesChanged.
            //
            SaveSettings();

            _syncProcessViewModel.SyncCommand.Execute(null);
        }

        /// <summary>
        /// Save settings command.
        /// </summary>
        public ICommand SaveSettingsCommand
        {
            get { return _saveSettingsCommand ?? (_saveSettingsCommand = new RelayCommand(SaveSettingsAndHideView)); }
        }

        /// <summary>
        /// Saves the options model instance and updates all corresponding, bound [view] properties.
        /// </summary>
        private void SaveSettingsAndHideView()
        {
            SaveSettings();

            _syncDialogShower.HideSettingsView();
        }

        /// <summary>
        /// Executes the actual Save logic.
        /// </summary>
        private void SaveSettings()
        {
            // With a device, the fan deck selection is stored under its id and saved. Without one,
            // only the general options are saved.
            if (HasActiveDevice)
            {
                _syncOptionsModel.StoreFanDeckListAndSave(ActiveDeviceId);
            }
            else
            {
                _syncOptionsModel.Save();
            }
        }

        /// <summary>
        /// Cancel settings command.
        /// </summary>
        public ICommand CancelSettingsCommand
        {
            get { return _cancelSettingsCommand ?? (_cancelSettingsCommand = new RelayCommand(CancelSettings)); }
        }

        /// <summary>
        /// Cancels the options model instance and updates all corresponding, bound [view] properties.
        /// </summary>
        private void CancelSettings()
        {
            bool useDeviceId = HasActiveDevice;
            // Without a device, a null id is passed and only the general options are reloaded.
            string deviceId = useDeviceId ? ActiveDeviceId : null;
            ReloadSettings(useDeviceId, deviceId);

            _syncDialogShower.HideSettingsView();
        }

        /// <summary>
        /// Reload option model after a Cancel click.
        /// </summary>
        /// <param name="useDeviceId">True to use device options</param>
        /// <param name="deviceId">Device ID of the device, if options are needed</param>
        private void ReloadSettings(bool useDeviceId, string deviceId)
        {
            if (useDeviceId)
            {
                _syncOptionsModel.LoadAndSetFanDeckOptions(deviceId);
            }
            else
            {
                _syncOptionsModel.Load();
            }
            NotifyAllPublicPropertiesChanged();
        }

        /// <summary>
        /// Command to take the user to Zenvira's website to buy an out-of-date FanDeck.
        /// </summary>
        public ICommand BuyCommand
        {
            get { return _buyCommand ?? (_buyCommand = new RelayCommand(BuyFanDeck)); }
        }

        /// <summary>
        /// Buys the fan deck for sync.
        /// </summary>
        /// <param name="fileInfoParam">The file info parameter.</param>
        private void BuyFanDeck(object fileInfoParam)
        {
            // The command parameter must be a FileInfoItem; any other type throws
            // InvalidCastException.
            var fileInfo = (FileInfoItem) fileInfoParam;
            // When all fan decks sync, per-deck selection has no effect, so nothing is stored
            // before the URL opens.
            if (!ActiveDeviceOptions.ShouldSyncAllFanDecks)
            {
                // Ensure the outdated fan deck stays on the device
                //
                fileInfo.IsSelectedForDeviceSync = true;

                _syncOptionsModel.StoreFanDeckListAndSave(ActiveDeviceId);
            }
            _processUtility.LaunchUrl(fileInfo.FileUrl);
        }

        /// <summary>
        /// Help menu command.
        /// </summary>
        public ICommand HelpCommand
        {
            get
            {
                return _syncProcessViewModel.HelpCommand;
            }
        }

        #endregion Commands


        #region Device info

        /// <summary>
        /// Indicates whether the device UI should be enabled, i.e., whether commands can be executed and tabs can be clicked.
        /// </summary>
        public bool IsDeviceUIEnabled
        {
            get { return _syncProcessViewModel.IsDeviceCommandPossible; }
        }

        /// <summary>
        /// The active device.
        /// </summary>
        private IDevice ActiveDevice
        {
            get { return _deviceStateTracker.ActiveDevice; }
        }

        /// <summary>
        /// Indicates whether there is an active device to be displayed.
        /// </summary>
        /// <remarks>
        /// <para>This is not the same as the IsDeviceAttached property; this one is set to true only when the tray is ready for imports/exports
        /// and deactivated when those have halted.</para>
        /// </remarks>
        private bool HasActiveDevice
        {
            // ActiveDevice is dereferenced only after the tracker reports an active device,
            // because && short-circuits.
            get { return _deviceStateTracker.HasActiveDevice && _deviceStateTracker.ActiveDevice.IsAvailableToApplication; }
        }

        /// <summary>
        /// The active device ID.
        /// </summary>
        private String ActiveDeviceId
        {
            get { return _deviceStateTracker.ActiveDeviceId; }
        }

        /// <summary>
        /// The last active device ID.
        /// </summary>
        private String LastActiveDeviceId { get; set; }

        /// <summary>
        /// The sync options for the device.
        /// </summary>
        private IDeviceSyncOptionSet ActiveDeviceOptions
        {
            get { return _syncOptionsModel.GetDeviceOptions(ActiveDeviceId); }
        }

        /// <summary>
        /// Gets the logo image shown in the Device tab; may be from the tray or device cache, or else
        /// a generic image as built into this assembly.
        /// </summary>
        public BitmapImage Logo
        {
            get
            {
                if (HasActiveDevice)
                {
                    // Prefer the welcome screen logo, if one has been configured for the active device.
                    //
                    var welcomeScreenFiles = _fileInfoModel.GetSyncAvailableFiles(ActiveDeviceId, FileTypes.WelcomeScreen);
                    // A file qualifies only if it is both online and in the local cache; the first
                    // match wins.
                    FileInfoItem welcomeScreenFile = welcomeScreenFiles.FirstOrDefault(f => (f.IsOnline && f.IsInLocalCache));
                    if (welcomeScreenFile != null)
                    {
                        // The cache key is the file's ObjectId, and the default pair has a null
                        // key. A failed load stores null under the id, so the same file is not
                        // reloaded until a different id appears.
                        if (LastShownLogo.Key != welcomeScreenFile.ObjectId)
                        {
                            string fileFullPath = welcomeScreenFile.LocalDataFilePath;
                            if (IsLogDebugEnabled)
                            {
                                Log.DebugFormat("Loading logo image [{0}] from [{1}] ...", welcomeScreenFile, fileFullPath);
                            }

                            BitmapImage fileLogoImage = _imageUtility.CreateImage(fileFullPath);
                            if (fileLogoImage != null)
                            {
                                if (IsLogDebugEnabled)
                                {
                                    Log.DebugFormat("Logo image [{0}] was successfully loaded.", welcomeScreenFile.Name);
                                }
                            }
                            LastShownLogo = new KeyValuePair<string, BitmapImage>(welcomeScreenFile.ObjectId, fileLogoImage);
                        }

                        // Even if the logo file failed to load, KeyValue.Value will return
                        // null here and allow us to fall back to the generic Capsure logo.
                        //
                        if (LastShownLogo.Value != null)
                        {
                            return LastShownLogo.Value;
                        }
                    }
                }

                // The default logo is the capsure logo in the UI assembly
                //
                return _imageCache.GetImageFromCallingAssembly("CapsureLogo.jpg");
            }
        }

        /// <summary>
        /// The last welcome screen logo shown, so that we don't reload one that's already in memory.
        /// </summary>
        private KeyValuePair<string, BitmapImage> LastShownLogo { get; set; }

        /// <summary>
        /// Shows the amount of space free on the device.
        /// </summary>
        public String StorageAvailable
        {
            get { return GetStorageAvailable(false); }
        }

        /// <summary>
        /// Shows the amount of space free on the device.
        /// </summary>
        /// <param name="logResult">True to generate a log entry showing the byte count found.</param>
        private String GetStorageAvailable(bool logResult)
        {
            if (!HasActiveDevice)
            {
                return EmptyPlaceholderText;
            }

            int? diskSpaceBytesAvailable = ActiveDevice.GetAttributeIntValue(FreeDiskSpaceAttributeName);
            // Integer division truncates toward zero. For example, 52,428,800 bytes shows as 50
            // MB, and 1,048,575 bytes shows as 0 MB. A missing attribute also shows as 0.
            int diskSpaceMegabytesAvailable = diskSpaceBytesAvailable == null
                                                  ? 0
                                                  : (diskSpaceBytesAvailable.Value/(1024*1024));

            if (logResult && IsLogDebugEnabled)
            {
                Log.DebugFormat("Found {0} available bytes on device ({1} MB).",
                                diskSpaceBytesAvailable, diskSpaceMegabytesAvailable);
            }

            return String.Format(Resources.SyncSettingsViewModel_AvailableSpace, diskSpaceMegabytesAvailable);
        }

        /// <summary>
        /// Device serial number.
        /// </summary>
        public String SerialNumber
        {
            get
            {
                if (HasActiveDevice == false)
                {
                    return EmptyPlaceholderText;
                }
                return ActiveDevice.SerialNumber;
            }
        }

        /// <summary>
        /// The firmware version.
        /// </summary>
        public String FirmwareVersion
        {
            get
            {
                if (HasActiveDevice == false)
                {
                    return EmptyPlaceholderText;
                }
                return ActiveDevice.FirmwareVersionDescription;
            }
        }

        #endregion Device info


        #region FanDeck list

        public Boolean IsManualSyncEnabled
        {
            get { return HasActiveDevice && (ActiveDeviceOptions.ShouldSyncAllFanDecks == false); }
            // The bound value is the inverse of ShouldSyncAllFanDecks: manual sync on means "sync
            // all" is off.
            set { ActiveDeviceOptions.ShouldSyncAllFanDecks = !value; }
        }

        /// <summary>
        /// An observable collection of Fan Decks.
        /// </summary>
        public ObservableCollection<FileInfoItem> FanDecks
        {
            get
            {
                // The field is assigned before ReloadFanDecks, which reads FanDecks itself, so
                // that call does not create the collection again.
                if (_observableFanDecks == null)
                {
                    _observableFanDecks = new ObservableCollection<FileInfoItem>();
                    ReloadFanDecks();
                }
                return _observableFanDecks;
            }
        }

        #endregion FanDeck list

        #region Sync status

        /// <summary>
        /// Whether the sync process is currently running.
        /// </summary>
        public Boolean IsSyncInProgress
        {
            get { return _syncProcessViewModel.IsSyncInProgress; }
        }

        /// <summary>
        /// Detailed description of sync status.
        /// </summary>
        public String SyncStatus
        {
            // Exposes the detailed variant, which includes the device status label.
            get { return _syncProcessViewModel.SyncStatusDetailed; }
        }

        /// <summary>
        /// True if the file download progress UI should be shown.
        /// </summary>
        public Boolean ShowFileDownloadProgress
        {
            get { return _syncProcessViewModel.ShowFileDownloadProgress; }
        }

        /// <summary>
        /// The file currently being downloaded to the device.
        /// </summary>
        public FileInfoItem CurrentlyDownloadingFile
        {
            get { return _syncProcessViewModel.CurrentlyDownloadingFile; }
        }

        #endregion Sync status


        #region Sync settings

        /// <summary>
        /// Whether the app should syncs automatically when a device is plugged in.
        /// </summary>
        public Boolean ShouldAutoSyncAtDeviceConnection
        {
            get { return _syncOptionsModel.ShouldAutoSyncAtDeviceConnection; }
            set { _syncOptionsModel.ShouldAutoSyncAtDeviceConnection = value; }
        }

        /// <summary>
        /// Whether the app should show the list of files before the next sync is performed.
        /// </summary>
        public Boolean ShouldShowUpdateListBeforeSync
        {
            get { return _syncOptionsModel.ShouldShowUpdateListBeforeSync; }
            set { _syncOptionsModel.ShouldShowUpdateListBeforeSync = value; }
        }

        #endregion Sync settings

        #region UI configuration

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ISyncSettingsViewModel"/> is showing the Help menu item.
        /// </summary>
        public Boolean IsHelpAvailable
        {
            get { return _uiConfiguration.IsHelpAvailable; }
        }

        /// <summary>
        /// Gets the label on the save settings button, such as "Apply" or "OK".
        /// </summary>
        public String SaveSettingsButtonText
        {
            get
            {
                return _uiConfiguration.UseApplyRevertSettingsWording
                           ? Resources.SyncSettingsViewModel_SaveSettingsButtonText_Apply
                           : Resources.SyncSettingsViewModel_SaveSettingsButtonText_OK;
            }
        }

        /// <summary>
        /// Gets the label on the close button, such as "Revert" or "Cancel".
        /// </summary>
        public String CancelSettingsButtonText
        {
            get { return Resources.SyncSettingsViewModel_CancelSettingsButtonText; }
        }

        #endregion UI configuration

        #endregion ISyncSettingsViewModel Members


        #region Internal methods

        /// <summary>
        /// Re-filters the observable collection of FanDecks (Fan ids that the app can download).
        /// </summary>
        private void OnSyncAvailableFilesUpdated()
        {
            ReloadFanDecks();
        }

        /// <summary>
        /// Refilters the swatch book list from the master list.
        /// </summary>
        private void ReloadFanDecks()
        {
            // Clear and refill run in one dispatched block. Without an active device the list is
            // left empty.
            SafeDispatch(() =>
                             {
                                 FanDecks.Clear();
                                 if (HasActiveDevice)
                                 {
                                     IEnumerable<FileInfoItem> fanDecks = _fileInfoModel.GetSyncAvailableFiles(ActiveDeviceId, FileTypes.Fandeck);
                                     FanDecks.AddRange(fanDecks);
                                 }
                             });
        }

        #endregion Internal methods
    }
}
