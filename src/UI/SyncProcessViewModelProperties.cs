namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Names of the <see cref="ISyncProcessViewModel"/> properties, as its PropertyChanged events carry them.
    /// </summary>
    public static class SyncProcessViewModelProperties
    {
        /// <summary>
        /// Each value must equal its property name exactly. Listeners compare incoming
        /// PropertyChanged names against these constants, so renaming a property means changing its
        /// constant as well.
        /// </summary>
        public const string IsSyncInProgress = "IsSyncInProgress";
        public const string IsDeviceCommandPossible = "IsDeviceCommandPossible";
        public const string IsDeviceCommandInProgress = "IsDeviceCommandInProgress";
        public const string SyncStatus = "SyncStatus";
        public const string SyncStatusDetailed = "SyncStatusDetailed";
        public const string ShowFileDownloadProgress = "ShowFileDownloadProgress";
        public const string CurrentlyDownloadingFile = "CurrentlyDownloadingFile";
    }
}
