/*
 * Sync model that also downloads files, exposing whether download progress shows and which file is
 * currently downloading.
 */
using System;
using System.ComponentModel;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileDownloadingSyncModel : IBaseSyncModel, INotifyPropertyChanged, IDisposable
    {
        bool ShowFileDownloadProgress { get; }
        FileInfoItem CurrentlyDownloadingFile { get; }
    }
}
