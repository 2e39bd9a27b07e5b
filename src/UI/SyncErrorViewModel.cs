/*
 * Presents the shared sync error collector to the error dialog as a message chosen by error group
 * and a flat list of display lines. The list is built on the first read of Errors. After that, it
 * is rebuilt inside SafeDispatch whenever the collector reports an Errors change. Each such change
 * then announces every public property as changed so bindings refresh; before the first read, only
 * this notification happens.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;
using WelroLio.UI.Command;

namespace WelroLio.Capsure.UI
{
    [InjectedSingleton]
    public class SyncErrorViewModel : ViewModelDispatcherBase<ISyncErrorView>, ISyncErrorViewModel
    {
        private readonly ISyncErrorCollector _syncErrorCollector;
        private ObservableCollection<string> _observableErrors;

        public SyncErrorViewModel(ISyncErrorCollector syncErrorCollector, IDispatcherWrapper dispatcherWrapper) : base(dispatcherWrapper)
        {
            _syncErrorCollector = syncErrorCollector;

            // Start listening
            RegisterListeners();
        }

        #region Listeners

        private void RegisterListeners()
        {
            _syncErrorCollector.PropertyChanged += OnSyncErrorCollectorPropertyChanged;
        }

        #endregion

        /// <summary>
        /// Base cleanup runs before the collector handler is removed.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _syncErrorCollector.PropertyChanged -= OnSyncErrorCollectorPropertyChanged;
        }

        private void OnSyncErrorCollectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is matched as a literal string; other collector changes are
            // ignored.
            if (e.PropertyName == "Errors")
            {
                // The list is formatted when the view first reads it.
                if (_observableErrors != null)
                    FormatErrorsFromCollector();
                // Raised even before the list exists, so ErrorMessage bindings update for a new
                // error group too.
                NotifyAllPublicPropertiesChanged();
            }
        }

        public string ErrorMessage
        {
            get
            {
                // FullSync and FileUpload share one message, and any group type not listed yields
                // null.
                switch (_syncErrorCollector.ErrorGroupType)
                {
                    case SyncErrorGroupTypes.FileInfoSync:
                        return Resources.SyncErrorViewModel_FileInfoSyncMessage;
                    case SyncErrorGroupTypes.FullSync:
                    case SyncErrorGroupTypes.FileUpload:
                        return Resources.SyncErrorViewModel_FullSyncMessage;
                    case SyncErrorGroupTypes.ExportMeasurements:
                        return Resources.SyncErrorViewModel_ExportMeasurementsMessage;
                    case SyncErrorGroupTypes.OfflineCacheSync:
                        return Resources.SyncErrorViewModel_OfflineCacheSyncMessage;
                }

                return null;
            }
        }

        public ObservableCollection<string> Errors
        {
            get
            {
                if (_observableErrors == null)
                {
                    _observableErrors = new ObservableCollection<string>();
                    FormatErrorsFromCollector();
                }

                return _observableErrors;
            }
        }

        private void FormatErrorsFromCollector()
        {
            // Example: two errors and one warning give six lines: the errors heading, both errors,
            // an empty separator, the warnings heading, then the warning. With warnings only, no
            // separator is added.
            SafeDispatch(() =>
            {
                // Clearing and refilling the same collection keeps the reference already bound by
                // the view instead of replacing it.
                _observableErrors.Clear();

                // Error section
                if (_syncErrorCollector.HasErrors)
                {
                    _observableErrors.Add(Resources.SyncErrorViewModel_Errors);
                    _observableErrors.AddRange(_syncErrorCollector.Errors);
                }

                // Warning section
                if (_syncErrorCollector.HasWarnings)
                {
                    if (_syncErrorCollector.HasErrors)
                        _observableErrors.Add(String.Empty);

                    _observableErrors.Add(Resources.SyncErrorViewModel_Warnings);
                    _observableErrors.AddRange(_syncErrorCollector.Warnings);
                }
            });
        }
    }
}
