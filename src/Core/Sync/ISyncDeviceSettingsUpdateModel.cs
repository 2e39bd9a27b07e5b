/*
 * Applies settings from the given file infos to a device by id, with a completion callback.
 */
using System;
using System.Collections.Generic;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDeviceSettingsUpdateModel
    {
        void BeginApplySettings(string deviceId, IEnumerable<FileInfoItem> fileInfos, Action updateEndAction);
    }
}
