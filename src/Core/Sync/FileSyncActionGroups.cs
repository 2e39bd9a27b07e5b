namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Prioritizes fan deck download tasks so that a firmware file can be downloaded first, and then the rest of the
    /// files can be downloaded after the device has rebooted.
    /// </summary>
    /// <seealso cref="FileSyncActions"/>
    public enum FileSyncActionGroups
    {
        /// <summary>
        /// No specification of in what order to run the actions.
        /// </summary>
        NotSet,

        /// <summary>
        /// Tasks that apply to all non-firmware files.
        /// </summary>
        Any,

        /// <summary>
        /// Tasks that apply only to the first of two download sessions, before the device has been rebooted to install the firmware file.
        /// </summary>
        BeforeSettings,

        /// <summary>
        /// Tasks that apply only to the second of two download sessions, after the device has been rebooted to install the firmware file.
        /// </summary>
        AfterSettings
    }
}
