/*
 * Loads one options file of sync settings and serves both app-wide values and per-device option
 * sets from it. App-wide properties read the loaded data and fall back to a built-in default when
 * a key is absent, and a few of them also write back. Per-device sets are created on demand by the
 * indexer, cached by device ID and share the same data, so their prefixed keys live alongside the
 * app-wide ones. The base load and save hooks refresh or flush each cached set's fan deck list,
 * because that list is held in memory between them.
 */
using System.Collections.Generic;
using log4net;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Config
{
    [InjectedSingleton]
    public class DeviceSyncOptionsModel : BaseOptionsModel, IDeviceSyncOptionsModel
    {
        private readonly ISyncAppFileUtility _syncAppFileUtility;

        /// <summary>
        /// Holds only the sets handed out by the indexer; sets that were never requested are not
        /// refreshed or flushed by the hooks.
        /// </summary>
        private readonly Dictionary<string, DeviceSyncOptionSet> _deviceSyncOptions;

        /// <summary>
        /// The array type passed to the base is the form in which each device's fan deck selection
        /// is written.
        /// </summary>
        public DeviceSyncOptionsModel(IFileUtility fileUtility, ISyncAppFileUtility syncAppFileUtility)
            : base(fileUtility, syncAppFileUtility.GetOptionsFilePath(SyncAppOptionSets.Device), typeof(NamedIdentifiedObject[]))
        {
            _syncAppFileUtility = syncAppFileUtility;

            // Must exist before Load runs, because the load hook walks this dictionary.
            _deviceSyncOptions = new Dictionary<string, DeviceSyncOptionSet>();

            // always do this when singleton instance is constructed
            Load();
        }

        public bool AreSyncTrayTestCommandsVisible
        {
            get
            {
                return _data.GetValue(Keys.AreSyncTrayTestCommandsVisible.ToString(), Defaults.AreSyncTrayTestCommandsVisible);
            }
        }

        public string AutoUpdateFeedUrl
        {
            get
            {
                return _data.GetValue(Keys.AutoUpdateFeedUrl.ToString(), Defaults.AutoUpdateFeedUrl);
            }
        }

        public string AutoUpdateFeedUrlDesktop
        {
            get
            {
                return _data.GetValue(Keys.AutoUpdateFeedUrlDesktop.ToString(), Defaults.AutoUpdateFeedUrlDesktop);
            }
        }

        public bool IsLowestLevelXRDLoggingEnabled
        {
            get
            {
                return _data.GetValue(Keys.EnableLowestLevelXRDLogging.ToString(), Defaults.EnableLowestLevelXRDLogging);
            }
        }

        public bool ShouldAutoSyncAtDeviceConnection
        {
            get
            {
                return _data.GetValue(Keys.ShouldAutoSyncAtDeviceConnection.ToString(), Defaults.ShouldAutoSyncAtDeviceConnection);
            }
            set
            {
                _data.SetValue(Keys.ShouldAutoSyncAtDeviceConnection.ToString(), value);
            }
        }

        public bool ShouldShowUpdateListBeforeSync
        {
            get
            {
                return _data.GetValue(Keys.ShouldShowUpdateListBeforeSync.ToString(), Defaults.ShouldShowUpdateListBeforeSync);
            }
            set
            {
                _data.SetValue(Keys.ShouldShowUpdateListBeforeSync.ToString(), value);
            }
        }

        public string SyncMeasurementOutputFilePath
        {
            get
            {
                // With no stored path, the default comes from the file utility; it is computed
                // again on each read and is not saved until it is set.
                return _data.GetValue(Keys.SyncMeasurementOutputFilePath.ToString(), _syncAppFileUtility.GetDefaultSyncMeasurementOutputFilePath());
            }
            set
            {
                _data.SetValue(Keys.SyncMeasurementOutputFilePath.ToString(), value);
            }
        }

        public string SyncServiceAddress
        {
            get
            {
                return _data.GetValue(Keys.SyncServiceAddress.ToString(), Defaults.SyncServiceAddress);
            }
        }

        public string SyncServiceEndpointConfigurationName
        {
            get
            {
                return _data.GetValue(Keys.SyncServiceEndpointConfigurationName.ToString(), Defaults.SyncServiceEndpointConfigurationName);
            }
        }

        public int WebFileDownloadReadTimeoutMs
        {
            get
            {
                // Defaults to 5000 ms, five seconds.
                return _data.GetValue(Keys.WebFileDownloadReadTimeoutMs.ToString(), Defaults.WebFileDownloadReadTimeoutMs);
            }
        }

        /// <summary>
        /// Each device ID maps to one cached set for the life of this singleton; the first request
        /// for an ID creates it, and its fan deck list loads from the current data on first read.
        /// </summary>
        public IDeviceSyncOptionSet this[string deviceId]
        {
            get
            {
                DeviceSyncOptionSet optionSet;
                if (!_deviceSyncOptions.TryGetValue(deviceId, out optionSet))
                {
                    optionSet = new DeviceSyncOptionSet(deviceId, _data);
                    _deviceSyncOptions.Add(deviceId, optionSet);
                }

                return optionSet;
            }
        }

        /// <summary>
        /// Re-reads each cached set's fan deck list after a reload; otherwise those lists would
        /// keep the values read from the old data.
        /// </summary>
        protected override void OnFinishedDataLoad()
        {
            foreach (var options in _deviceSyncOptions.Values)
            {
                options.InitFanDecksSelectedToSync();
            }
        }

        /// <summary>
        /// Pushes each cached set's in-memory fan deck list into the data before it is written out;
        /// a set whose list was never read writes an empty array.
        /// </summary>
        protected override void OnStartingDataSave()
        {
            foreach (var options in _deviceSyncOptions.Values)
            {
                options.SetFanDecksSelectedToSync();
            }
        }

        private enum Keys
        {
            AreSyncTrayTestCommandsVisible,
            AutoUpdateFeedUrl,
            AutoUpdateFeedUrlDesktop,
            EnableLowestLevelXRDLogging,
            ShouldAutoSyncAtDeviceConnection,
            ShouldShowUpdateListBeforeSync,
            SyncMeasurementOutputFilePath,
            SyncServiceAddress,
            SyncServiceEndpointConfigurationName,
            WebFileDownloadReadTimeoutMs
        }

        /// <summary>
        /// Used when a key is missing from the loaded file; the sync tray test commands and
        /// lowest-level logging stay off unless the file turns them on.
        /// </summary>
        private static class Defaults
        {
            public const bool AreSyncTrayTestCommandsVisible = false;
            public const string AutoUpdateFeedUrl = "http://downloads.vendor.example/downloads/software/ColorMunki/CAPSURE Sync/win/CAPSURE_SYNC_feed.xml";
            public const string AutoUpdateFeedUrlDesktop = "http://downloads.vendor.example/downloads/AutoUpdate/CAPSURE/CAPSURE_Palettes_feed.xml";
            public const bool EnableLowestLevelXRDLogging = false;
            public const bool ShouldAutoSyncAtDeviceConnection = true;
            public const bool ShouldShowUpdateListBeforeSync = true;
            public const string SyncServiceAddress = "https://sync.vendor.example/v3/syncsvc.asmx";
            public const string SyncServiceEndpointConfigurationName = "SyncSvcSoap";
            public const int WebFileDownloadReadTimeoutMs = 5000;
        }
    }
}
