/*
 * Shared state that sync models expose: whether a sync is running, its status text and the last
 * result.
 */
using System;
using System.ComponentModel;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IBaseSyncModel : INotifyPropertyChanged, IDisposable
    {
        bool IsSyncInProgress { get; }
        string CurrentSyncStatus { get; }
        SyncResults LastSyncResult { get; }
    }
}
