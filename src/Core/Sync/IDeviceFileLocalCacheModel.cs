/*
 * Lists locally cached file infos filtered by authorization, either for one device id or across
 * all devices.
 */
using System.Collections.Generic;
using WelroLio.Capsure.SyncWebService;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IDeviceFileLocalCacheModel
    {
        IList<FileInfoItem> LoadLocalCachedFilesAuthorizedFor(string deviceId);
        IList<FileInfoItem> LoadAllAuthorizedLocalCacheFiles();
    }
}
