/*
 * Names the sync operation an error collection belongs to; NotSet is zero.
 */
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
