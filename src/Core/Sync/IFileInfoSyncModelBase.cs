/*
 * Base for file info sync models: it starts a sync of a given FileInfoSyncTypes with a completion
 * callback, and refreshes a device's local cache state.
 */
using System;
using log4net;
using XRite.DeviceServices;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.Sync
{
    public interface IFileInfoSyncModelBase : IBaseSyncModel
    {
        void BeginSync(FileInfoSyncTypes fileInfoSyncType, Action syncEndAction);        
        void UpdateLocalCachedFilesList(string deviceId);
        void UpdateNextSyncActionBasedOnLocalCache(string deviceId);
    }
}
