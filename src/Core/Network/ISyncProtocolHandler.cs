namespace WelroLio.Capsure.Core.Network
{
    /// <summary>
    /// Handles the actions the app is launched with through the Capsure sync protocol.
    /// </summary>
    public interface ISyncProtocolHandler
    {
        /// <summary>
        /// URI scheme used in launch links, such as x-capsure-sync:settings.
        /// </summary>
        string ProtocolName { get; }

        string PipeName { get; }

        void HandleNewInstanceStarted(LaunchActions launchAction);

        void HandleExistingInstanceNotified(LaunchActions launchAction);
    }
}
