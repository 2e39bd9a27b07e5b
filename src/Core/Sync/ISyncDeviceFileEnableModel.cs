namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Enables on the device the fandecks that a sync uploaded.
    /// </summary>
    public interface ISyncDeviceFileEnableModel : IBaseSyncDeviceFileUpdateModel
    {
    }
}
