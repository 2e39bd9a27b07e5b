using System;

namespace WelroLio.Core.Web
{
    /// <summary>
    /// Downloads the bytes at a URL in the background, reporting progress and completion by events.
    /// </summary>
    public interface IWebFileDownloader
    {
        /// <summary>
        /// How long reading one buffer of the response may take before the download fails.
        /// </summary>
        int BufferReadTimeoutMs { get; set; }

        event EventHandler<WebFileDownloadProgressEventArgs> WebFileDownloadProgress;
        event EventHandler<WebFileDownloadCompletedEventArgs> WebFileDownloadCompleted;

        void BeginDownloadData(string url, object userState);
    }
}
