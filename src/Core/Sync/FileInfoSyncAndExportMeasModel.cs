/*
 * Runs a two-step device sync on top of BaseSyncModel. First the file info sync model does a file
 * info sync. Then, only for a full file info sync, measurements for the synced device are
 * exported. Each step starts with a completion callback that starts the next step or EndSync, so
 * control moves from callback to callback. The current step drives IsSyncInProgress and
 * CurrentSyncStatus, and EndSync turns the shared error collector's state into the final result
 * before queuing the caller's end action.
 */
using System;
using System.ComponentModel;
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;
using WelroLio.Capsure.Properties;

namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Performs "partial" device sync. Specifically, the algorithm is:
    /// - 'FileInfo sync'
    /// - for a full file info sync, export measurements to the configured path
    /// </summary>
    [InjectedSingleton]
    public class FileInfoSyncAndExportMeasModel : BaseSyncModel, IFileInfoSyncAndExportMeasModel
    {
        #region Private Enum - SyncSteps

        private enum SyncSteps
        {
            NotStarted,
            SyncFileInfo,
            ExportAutoMeasurements
        }
        #endregion


        #region Member Variables

        private readonly IFileInfoSyncModel _fileInfoSyncModel;
        private readonly ISyncExportMeasurementsModel _syncExportMeasurementsModel;

        /// <summary>
        /// NotStarted means idle, and any other value makes IsSyncInProgress true. Every assignment
        /// goes through CurrentSyncStep so that change notifications are raised.
        /// </summary>
        private SyncSteps _currentSyncStep;
        #endregion

        public FileInfoSyncAndExportMeasModel(ISyncDeviceStateTracker deviceStateTracker,
                                              ISimpleDelegateHolder delegateHolder,
                                              ISyncErrorCollector syncErrorCollector,
                                              IFileInfoSyncModel fileInfoSyncModel,
                                              ISyncExportMeasurementsModel syncExportMeasurementsModel)
            : base(deviceStateTracker, delegateHolder, syncErrorCollector)
        {
            _fileInfoSyncModel = fileInfoSyncModel;
            _syncExportMeasurementsModel = syncExportMeasurementsModel;

            // Subscribed here and removed in OnDispose, so the inner model stops holding a
            // reference to this instance after disposal.
            RegisterListeners();
        }

        #region Private Event Handlers
        private void RegisterListeners()
        {
            _fileInfoSyncModel.PropertyChanged += OnFileInfoSyncModelPropertyChanged;
        }

        protected override void OnDispose()
        {
            _fileInfoSyncModel.PropertyChanged -= OnFileInfoSyncModelPropertyChanged;
        }

        /// <summary>
        /// Every property change on the inner model re-raises this model's status, whatever
        /// property changed, because CurrentSyncStatus embeds the inner model's status text during
        /// the file info step.
        /// </summary>
        private void OnFileInfoSyncModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifySyncStatusChanged();
        }
        #endregion


        #region Start/End Sync
        public void BeginSync(FileInfoSyncTypes fileInfoSyncType, Action syncEndAction)
        {
            // The end action goes to the base BeginSync and is taken back by PopSyncEndAction in
            // EndSync. The lambda starts the first step.
            BeginSync(syncEndAction, () =>
                                         {
                                             if (IsLogInfoEnabled)
                                             {
                                                 Log.Info("--------- Starting FILE INFO SYNC AND MATCH EXPORT ---------");
                                             }
                                             SyncFileInfo(fileInfoSyncType);
                                         });
        }

        private void SyncFileInfo(FileInfoSyncTypes fileInfoSyncType)
        {
            CurrentSyncStep = SyncSteps.SyncFileInfo;
            // Example: with FullFileInfoSync the inner model finishes by calling
            // ExportAutoMeasurements. Any other sync type calls EndSync directly, so no export
            // happens.
            Action endSyncFileInfoAction = fileInfoSyncType == FileInfoSyncTypes.FullFileInfoSync
                                               ? (Action)ExportAutoMeasurements
                                               : (Action)EndSync;
            _fileInfoSyncModel.BeginSync(fileInfoSyncType, endSyncFileInfoAction);
        }

        private void ExportAutoMeasurements()
        {
            // The export step starts only when CanContinueSync reports true after the file info
            // step.
            if (!CanContinueSync())
            {
                return;
            }

            CurrentSyncStep = SyncSteps.ExportAutoMeasurements;
            // EndSync is passed as the completion, so the result and end action come only after
            // the export finishes.
            BeginExportToConfiguredPath(SyncDeviceId, EndSync);
        }

        /// <summary>
        /// Also public, so callers can export without this model's sync steps. Called that way, it
        /// leaves CurrentSyncStep unchanged.
        /// </summary>
        public void BeginExportToConfiguredPath(string deviceId, Action exportCompletedAction)
        {
            if (IsLogInfoEnabled)
            {
                Log.Info("Exporting measurements to configured path ...");
            }
            _syncExportMeasurementsModel.BeginExportToConfiguredPath(deviceId, exportCompletedAction);
        }

        public Palette LastExportedPalette
        {
            get { return _syncExportMeasurementsModel.LastExportedPalette; }
        }

        protected override void EndSync()
        {
            // The collector is shared through the base class, so an error recorded in either step
            // yields FinishedWithError.
            LastSyncResult = _syncErrorCollector.HasErrors ? SyncResults.FinishedWithError : SyncResults.FinishedWithSuccess;

            if (IsLogInfoEnabled)
            {
                Log.InfoFormat("--------- Ending FILE INFO SYNC AND MATCH EXPORT with status of [{0}] ---------", LastSyncResult);
            }

            // The step resets before the end action is dispatched, so IsSyncInProgress is already
            // false when that action runs.
            CurrentSyncStep = SyncSteps.NotStarted;

            Action syncEndAction = PopSyncEndAction();
            DelegateHelper.BeginInvoke(syncEndAction);
        }
        #endregion

        #region Sync State Properties
        public override bool IsSyncInProgress
        {
            get { return CurrentSyncStep != SyncSteps.NotStarted; }
        }

        private SyncSteps CurrentSyncStep
        {
            get { return _currentSyncStep; }
            set
            {
                _currentSyncStep = value;
                NotifySyncStatusChanged();
            }
        }

        private void NotifySyncStatusChanged()
        {
            // IsSyncInProgress changes only when entering SyncFileInfo from idle or returning to
            // NotStarted, so moving to ExportAutoMeasurements raises only CurrentSyncStatus.
            if (CurrentSyncStep == SyncSteps.SyncFileInfo || CurrentSyncStep == SyncSteps.NotStarted)
            {
                NotifyPropertyChanged("IsSyncInProgress");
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
                        return null;
                    case SyncSteps.SyncFileInfo:
                        // Falls back to a generic processing text while the inner model reports no
                        // status of its own.
                        return _fileInfoSyncModel.CurrentSyncStatus ?? Resources.FileInfoSyncModel_ProcessingProgress;
                    case SyncSteps.ExportAutoMeasurements:
                        return Resources.SyncModel_ExportingMeasurementsProgress;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion


        #region Local Cache Updates
        /// <summary>
        /// Both cache methods pass straight through to the file info sync model and never change
        /// the current step.
        /// </summary>
        public void UpdateLocalCachedFilesList(string deviceId)
        {
            _fileInfoSyncModel.UpdateLocalCachedFilesList(deviceId);
        }

        public void UpdateNextSyncActionBasedOnLocalCache(string deviceId)
        {
            _fileInfoSyncModel.UpdateNextSyncActionBasedOnLocalCache(deviceId);
        }
        #endregion
    }
}
