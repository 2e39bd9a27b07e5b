namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// The high-level individual verb that the app should execute in each sync step, not combined with any other sync action steps.
    /// </summary>
    /// <seealso cref="FileSyncActionGroups"/>
    /// <seealso cref="FileSyncActions"/>
    public enum FileSyncActionVerbs
    {
        /// <summary>
        /// No action needed.
        /// </summary>
        NoAction,

        /// <summary>
        /// A file should be uploaded to the device and optionally saved to the local cache (see the specific action constant for the file).
        /// </summary>
        Upload,

        /// <summary>
        /// A file should be deleted from the device but left on the local cache (see the specific action constant for the file).
        /// </summary>
        Delete,

        /// <summary>
        /// A file should be downloaded from the web and optionally saved to the device and/or local cache (see the specific action constant for the file).
        /// </summary>
        Download
    }
}
