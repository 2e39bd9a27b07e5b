using System;

namespace WelroLio.Core.Web
{
    public class WebFileDownloadProgressEventArgs : EventArgs
    {
        public WebFileDownloadProgressEventArgs(long bytesReceivedLength, object userState)
        {
            BytesReceivedLength = bytesReceivedLength;
            UserState = userState;
        }

        public long BytesReceivedLength { get; private set; }

        public object UserState { get; private set; }
    }
}
