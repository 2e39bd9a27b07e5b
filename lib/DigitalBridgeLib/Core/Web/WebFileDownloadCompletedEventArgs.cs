using System;

namespace WelroLio.Core.Web
{
    public class WebFileDownloadCompletedEventArgs : EventArgs
    {
        public WebFileDownloadCompletedEventArgs(byte[] bytesReceived, Exception error, object userState)
        {
            BytesReceived = bytesReceived;
            Error = error;
            UserState = userState;
        }

        /// <summary>
        /// The downloaded bytes, or <c>null</c> if the download failed (see <see cref="Error"/>).
        /// </summary>
        public byte[] BytesReceived { get; private set; }

        public Exception Error { get; private set; }

        public object UserState { get; private set; }
    }
}
