using System;
using System.Net.NetworkInformation;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Core.Network
{
    [InjectedSingleton]
    public class NetworkConnVerifier : INetworkConnVerifier
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private volatile bool _isVerified;

        public void VerifyConnectionAndThen(Action action)
        {
            if (!_isVerified)
            {
                _isVerified = NetworkInterface.GetIsNetworkAvailable();
                if (!_isVerified)
                {
                    // The requests that follow report their own errors; the check only informs the log.
                    Log.Warn("No network connection found; continuing, the web requests may fail.");
                }
            }

            DelegateHelper.BeginInvoke(action);
        }

        public void ResetVerification()
        {
            _isVerified = false;
        }
    }
}
