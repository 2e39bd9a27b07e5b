using System.Threading;
using WelroLio.Core.Config;

namespace WelroLio.Core.UI
{
    [InjectedSingleton]
    public class AppQuitRequestTracker : IAppQuitRequestTracker
    {
        private int _suspendCount;

        public bool IsQuitSuspended
        {
            get { return _suspendCount > 0; }
        }

        public void SuspendQuit()
        {
            Interlocked.Increment(ref _suspendCount);
        }

        public void ResumeQuit()
        {
            if (Interlocked.Decrement(ref _suspendCount) < 0)
                Interlocked.Exchange(ref _suspendCount, 0);
        }
    }
}
