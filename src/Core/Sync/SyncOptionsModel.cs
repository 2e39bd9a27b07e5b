/*
 * Wraps the per-device sync options store and adds fan deck selection handling. It can load
 * options and then push a device's saved fan deck choices into the file info merger, or store the
 * merger's current choices and then save. SaveLastSuccessfulSyncDateTime stamps the device's
 * option set and saves it together with the fan deck list.
 */
using System;
using WelroLio.Capsure.Core.Config;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;

namespace WelroLio.Capsure.Core.Sync {
    [InjectedSingleton]
    public class SyncOptionsModel : ViewModelBase, ISyncOptionsModel {
        private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
        private readonly IFileInfoMerger _fileInfoMerger;

        public SyncOptionsModel(IDeviceSyncOptionsModel deviceSyncOptionsModel, IFileInfoMerger fileInfoMerger) {
            _deviceSyncOptionsModel = deviceSyncOptionsModel;
            _fileInfoMerger = fileInfoMerger;
        }

        public void Load() {
            _deviceSyncOptionsModel.Load();
        }

        /// <summary>
        /// Loads first so the merger reads freshly loaded options when marking files selected for
        /// this device.
        /// </summary>
        public void LoadAndSetFanDeckOptions(string deviceId) {
            Load();
            _fileInfoMerger.SetIsSelectedForDeviceSyncFromOptions(deviceId);
        }

        /// <summary>
        /// Stores the choices before saving so they are part of what gets written.
        /// </summary>
        public void StoreFanDeckListAndSave(string deviceId) {
            _fileInfoMerger.SetManualSyncFanDeckOptions(deviceId);
            Save();
        }

        public void Save() {
            _deviceSyncOptionsModel.Save();
        }

        /// <summary>
        /// One save covers both the new timestamp and the fan deck list.
        /// </summary>
        public void SaveLastSuccessfulSyncDateTime(string deviceId, DateTime dateTime) {
            IDeviceSyncOptionSet syncOptions = _deviceSyncOptionsModel[deviceId];
            syncOptions.LastSuccessfulSyncDateTime = dateTime;
            StoreFanDeckListAndSave(deviceId);
        }

        public IDeviceSyncOptionSet GetDeviceOptions(string deviceId) {
            return _deviceSyncOptionsModel[deviceId];
        }

        public bool ShouldAutoSyncAtDeviceConnection {
            get { return _deviceSyncOptionsModel.ShouldAutoSyncAtDeviceConnection; }
            set { _deviceSyncOptionsModel.ShouldAutoSyncAtDeviceConnection = value; }
        }

        public bool ShouldShowUpdateListBeforeSync {
            get { return _deviceSyncOptionsModel.ShouldShowUpdateListBeforeSync; }
            set { _deviceSyncOptionsModel.ShouldShowUpdateListBeforeSync = value; }
        }

    }
}
