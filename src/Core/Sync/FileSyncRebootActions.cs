namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Prioritizes the calling for a device reboot after a firmware file has been uploaded.
    /// </summary>
    public enum FileSyncRebootActions
    {
        /// <summary>
        /// Don't reboot at any time.
        /// </summary>
        NoReboot,

        /// <summary>
        /// Reboot after the firmware file has been uploaded, and don't re-enter any sync steps after the reboot.
        /// </summary>
        RebootAfterUpload,

        /// <summary>
        /// Only used for the first export step, to reboot after it and then re-enter the remaining sync steps after the reboot.
        /// </summary>
        RebootAfterFirstUploadStep
    }
}
