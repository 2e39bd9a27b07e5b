using WelroLio.Core.Config;


namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Monitors IFileInfoModel for updates to files synced from the cloud and augments the resulting
    /// file lists with additional cloud files to sync to the device.
    /// </summary>
    /// <seealso cref="IFileInfoModel"/>
    [AppLevelVerifiedPluginInterface(true)]
    public interface IAdditionalFileDownloadRequester
    {
        /// <summary>
        /// Flags additional device files to sync.
        /// </summary>
        /// <param name="deviceId">The device to consider for including extra files.</param>
        void FlagAdditionalFilesToDownload(string deviceId);
    }
}
