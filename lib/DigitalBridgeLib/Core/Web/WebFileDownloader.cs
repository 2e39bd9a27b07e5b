using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using log4net;
using WelroLio.Core.Utility;

namespace WelroLio.Core.Web
{
    public class WebFileDownloader : IWebFileDownloader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int BufferSize = 64 * 1024;

        /// <summary>
        /// Downloads on a worker thread and raises its events on the UI dispatcher (through DelegateHelper).
        /// </summary>
        public WebFileDownloader()
        {
            BufferReadTimeoutMs = 5000;
        }

        public int BufferReadTimeoutMs { get; set; }

        public event EventHandler<WebFileDownloadProgressEventArgs> WebFileDownloadProgress;
        public event EventHandler<WebFileDownloadCompletedEventArgs> WebFileDownloadCompleted;

        public void BeginDownloadData(string url, object userState)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ReadWriteTimeout = BufferReadTimeoutMs;

            ThreadPool.QueueUserWorkItem(state => DownloadData(request, userState));
        }

        private void DownloadData(HttpWebRequest request, object userState)
        {
            byte[] bytes = null;
            Exception error = null;
            try
            {
                using (var response = request.GetResponse())
                using (var responseStream = response.GetResponseStream())
                using (var memoryStream = new MemoryStream())
                {
                    responseStream.ReadTimeout = BufferReadTimeoutMs;
                    var buffer = new byte[BufferSize];
                    int count;
                    while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memoryStream.Write(buffer, 0, count);
                        OnProgress(new WebFileDownloadProgressEventArgs(memoryStream.Length, userState));
                    }

                    bytes = memoryStream.ToArray();
                }
            }
            catch (Exception exc)
            {
                Log.ErrorFormat("Error downloading [{0}]: {1}", request.RequestUri, exc.Message);
                error = exc;
            }

            DelegateHelper.BeginInvoke(() =>
            {
                var completed = WebFileDownloadCompleted;
                if (completed != null)
                {
                    completed(this, new WebFileDownloadCompletedEventArgs(bytes, error, userState));
                }
            });
        }

        private void OnProgress(WebFileDownloadProgressEventArgs e)
        {
            DelegateHelper.BeginInvoke(() =>
            {
                var progress = WebFileDownloadProgress;
                if (progress != null)
                {
                    progress(this, e);
                }
            });
        }
    }
}
