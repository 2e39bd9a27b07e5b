/*
 * Downloads a batch of file infos, exposing the current file and change notifications, with a
 * completion callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDownloadModel : INotifyPropertyChanged, IDisposable
    {
        void BeginFileDownloads(IEnumerable<FileInfoItem> fileInfos, Action downloadEndAction);
        FileInfoItem CurrentFile { get; }
    }
}
