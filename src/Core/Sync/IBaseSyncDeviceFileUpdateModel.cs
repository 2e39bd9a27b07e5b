/*
 * Contract for pushing a batch of file infos to one device by id, with a status string, change
 * notifications and a completion callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IBaseSyncDeviceFileUpdateModel : INotifyPropertyChanged, IDisposable
    {
        string CurrentSyncStatus { get; }

        void BeginFileUpdates(string deviceId, IEnumerable<FileInfoItem> fileInfos, Action updateEndAction);
    }
}
