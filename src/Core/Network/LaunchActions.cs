namespace WelroLio.Capsure.Core.Network
{
    /// <summary>
    /// What a launch through the sync protocol asks for, e.g. x-capsure-sync:settings.
    /// </summary>
    public enum LaunchActions
    {
        Settings,
        /// <summary>
        /// Sync also shows settings first; see SyncProtocolHandler.ProcessLaunchAction.
        /// </summary>
        Sync
    }
}
