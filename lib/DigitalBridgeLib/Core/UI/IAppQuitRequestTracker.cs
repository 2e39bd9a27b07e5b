namespace WelroLio.Core.UI
{
    /// <summary>
    /// Holds a request to quit the app while work that must not be cut off is running.
    /// </summary>
    public interface IAppQuitRequestTracker
    {
        bool IsQuitSuspended { get; }

        void SuspendQuit();

        void ResumeQuit();
    }
}
