/*
 * Main sync screen view model. It offers commands for device cleaning, file upload and
 * decompression, sync, export, cache backup and restore, help and registration, plus bindable
 * state for sync progress, device commands, status texts, download progress and export matches.
 * Two settable flags record startup arguments for auto-sync and the settings view, and
 * CheckForActiveDevice is its only method.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WelroLio.Capsure.Core.Sync;

namespace WelroLio.Capsure.UI
{
    public interface ISyncProcessViewModel : IDisposable, INotifyPropertyChanged
    {
        ICommand CleanDeviceCommand { get; }
        ICommand UploadFileCommand { get; }
        ICommand DecompressFileCommand { get; }
        ICommand SyncCommand { get; }
        ICommand ExportMeasurementsCommand { get; }
        ICommand BackUpOfflineCacheCommand { get; }
        ICommand RestoreOfflineCacheCommand { get; }
        ICommand HelpCommand { get; }
        ICommand RegisterCommand { get; }

        bool WasAutoSyncRequestedByStartupArg { get; set; }
        bool WasSettingsViewRequestedByStartupArg { get; set; }

        bool IsSyncInProgress { get; }

        bool IsDeviceCommandPossible { get; }
        bool IsDeviceCommandInProgress { get; }

        string SyncStatus { get; }
        string SyncStatusDetailed { get; }

        bool ShowFileDownloadProgress { get; }
        FileInfoItem CurrentlyDownloadingFile { get; }

        string ExportMatchesStatus { get; }

        void CheckForActiveDevice();
    }
}
