/*
 * Loads and saves sync options: the app-wide auto-sync and pre-sync list flags, per-device option
 * sets, per-device fan deck lists and a device's last successful sync time.
 */
using System;
using log4net;
using System.ComponentModel;
using WelroLio.Capsure.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncOptionsModel : IDisposable, INotifyPropertyChanged
    {
        void Load();
        void LoadAndSetFanDeckOptions(string deviceId);
        void Save();
        void StoreFanDeckListAndSave(string deviceId);
        void SaveLastSuccessfulSyncDateTime(string deviceId, DateTime dateTime);

        IDeviceSyncOptionSet GetDeviceOptions(string deviceId);

        bool ShouldAutoSyncAtDeviceConnection { get;set; }
        bool ShouldShowUpdateListBeforeSync { get; set; }
    }
}
