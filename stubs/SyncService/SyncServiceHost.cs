// Stand-in for the vendor's sync web service (replacement server): hosts the SOAP operations
// (Mono/.NET WCF ServiceHost, BasicHttpBinding) at http://127.0.0.1:PORT/v3/syncsvc.asmx and serves
// the catalogue's data files over plain HTTP at http://127.0.0.1:PORT/files/FILEID (the FileURL it reports).
// Started by Program, or in-process by a test: new SyncServiceHost().Start(port, dataDir) ... Stop().

using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using log4net;
using WelroLio.Capsure.SyncWebService;

namespace SyncService
{
    public class SyncServiceHost
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string ServicePath = "v3/syncsvc.asmx";
        public const string FilesPath = "files/";

        private ServiceHost _serviceHost;
        private HttpListener _fileListener;
        private SyncCatalogue _catalogue;

        /// <summary>
        /// The address of the SOAP service, as set in the client's SyncServiceAddress.
        /// </summary>
        public string ServiceAddress { get; private set; }

        public void Start(int port, string dataDir)
        {
            var baseUrl = string.Format("http://127.0.0.1:{0}/", port);
            ServiceAddress = baseUrl + ServicePath;
            _catalogue = new SyncCatalogue(Path.GetFullPath(dataDir));

            _fileListener = new HttpListener();
            _fileListener.Prefixes.Add(baseUrl + FilesPath);
            _fileListener.Start();
            new Thread(ServeFiles) { IsBackground = true, Name = "SyncService files" }.Start();

            _serviceHost = new ServiceHost(new SyncSvc(_catalogue, baseUrl + FilesPath));
            // Exact host name: listen on 127.0.0.1 only, sharing the port with the file listener.
            var binding = new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact };
            _serviceHost.AddServiceEndpoint(typeof(SyncSvcSoap), binding, ServiceAddress);
            _serviceHost.Open();

            Log.InfoFormat("Sync service listening at [{0}], files at [{1}], data folder [{2}]", ServiceAddress, baseUrl + FilesPath, dataDir);
        }

        public void Stop()
        {
            if (_serviceHost != null)
            {
                _serviceHost.Close();
                _serviceHost = null;
            }
            if (_fileListener != null)
            {
                _fileListener.Close();
                _fileListener = null;
            }
        }

        private void ServeFiles()
        {
            var listener = _fileListener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }

                ServeFile(context);
            }
        }

        private void ServeFile(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var fileId = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
                var file = _catalogue.FindFile(fileId);
                if (file == null || !File.Exists(file.DataFilePath))
                {
                    Log.WarnFormat("File [{0}] not found", fileId);
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                var bytes = File.ReadAllBytes(file.DataFilePath);
                Log.InfoFormat("Serving file [{0}] ({1} bytes)", fileId, bytes.Length);
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception exc)
            {
                Log.Error("Error serving file", exc);
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                response.Close();
            }
        }
    }
}
