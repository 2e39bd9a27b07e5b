using System.ServiceModel;
using log4net;
using WelroLio.Capsure.Properties;

namespace WelroLio.Capsure.Core.Sync
{
    public enum SyncErrorGroupTypes
    {
        NotSet = 0,
        FileInfoSync,
        FullSync,
        ExportMeasurements,
        FileUpload,
        OfflineCacheSync
    }
}
