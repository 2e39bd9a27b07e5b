namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Passes to IFileInfoModel to determine which type of fan deck information retrieval to use.
    /// </summary>
    public enum FileInfoSyncTypes
    {
        /// <summary>
        /// No type is specified.
        /// </summary>
        NotSet,
        /// <summary>
        /// Get both FileID and FileInfo for the Device.
        /// </summary>
        FullFileInfoSync,
        /// <summary>
        /// Get both FileID and FileInfo for the Device during a full sync.
        /// </summary>
        FileInfoSyncDuringFullSync,
        /// <summary>
        /// Get only the FileID's for the device.
        /// </summary>
        DeviceFileIdSyncOnly,
        /// <summary>
        /// Get only the FileInfo's for the device.
        /// </summary>
        DeviceFileInfoSyncOnly,
    }
}
