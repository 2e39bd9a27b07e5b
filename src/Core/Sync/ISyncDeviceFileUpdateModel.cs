/*
 * Extends the batch device file update with single-file upload to the active device, the list of
 * last updated files and reboot state.
 */
using System;
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDeviceFileUpdateModel : IBaseSyncDeviceFileUpdateModel
    {
        void UploadFileToActiveDevice(FileInfoItem fileInfo, Action updateEndAction);

        List<FileInfoItem> LastFilesUpdated { get; }
        bool IsProcessingDeviceReboot { get; }

    }
}
