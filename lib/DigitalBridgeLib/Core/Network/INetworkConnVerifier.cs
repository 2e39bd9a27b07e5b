using System;

namespace WelroLio.Core.Network
{
    public interface INetworkConnVerifier
    {
        /// <summary>
        /// Checks for a network connection, unless one was seen since the last reset, and then calls the action.
        /// </summary>
        void VerifyConnectionAndThen(Action action);

        /// <summary>
        /// Forgets the connection seen, so that the next request checks again (after a failed request).
        /// </summary>
        void ResetVerification();
    }
}
