/*
 * Tests ISyncWebServiceModel and ISyncDownloadModel against Service, a SyncServiceHost from the
 * "server" aliased assembly that is started on a loopback port and serves files from a temporary
 * data folder described by catalogue.xml. Service also writes the app's option files so that
 * models resolved after it address the host and retry once. OpenSession and GetAvailableFiles wrap
 * the callback-based Begin… methods in RunToEnd and return what the callback received. Session,
 * retry and download failures are checked through ISyncErrorCollector. SyncTests reuses Service
 * for its own runs.
 */
extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.UI;
using Xunit;
using SimDevice = WelroLio.Capsure.Tests.DeviceTests.SimDevice;

namespace WelroLio.Capsure.Tests
{
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// The TestApp constructor empties the app folder, so the options Service writes afterwards
        /// are the only ones the models see.
        /// </summary>
        private readonly TestApp _app = new TestApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        [Fact]
        public void SessionOpensForAKnownDeviceAndListsItsFiles()
        {
            using (var service = new Service())
            {
                var model = _app.Get<ISyncWebServiceModel>();

                // SimDevice.SecurityKey is the key the catalogue's Device element registers for
                // SimDevice.Id.
                Assert.True(OpenSession(model, SimDevice.SecurityKey));
                Assert.True(_app.Run(() => model.IsSessionOpenForDeviceId(SimDevice.Id)));
                var files = GetAvailableFiles(model);
                var fandeck = files.Single(f => f.FileType == FileTypes.Fandeck);
                Assert.Equal("FD-100", fandeck.FileID);
                // The listed ByteLength has to equal the length of the served file on disk.
                Assert.Equal(new System.IO.FileInfo(Path.Combine(service.DataDir, "fandeck.cxf")).Length, fandeck.ByteLength);
                // The other two files come in catalogue order, firmware before settings.
                Assert.Equal(new[] { FileTypes.Firmware, FileTypes.DeviceSettings }, files.Where(f => f != fandeck).Select(f => f.FileType).ToArray());

                var closed = false;
                // The callback's bool reports whether the close succeeded; it is stored before end
                // releases the test thread.
                _app.RunToEnd(end => model.BeginCloseCurrentSession(r => { closed = r; end(); }));
                Assert.True(closed);
                Assert.Null(_app.Run(() => model.SessionId));
            }
        }

        [Fact]
        public void SessionIsRefusedForAWrongKeyAndTheErrorIsCollected()
        {
            using (new Service())
            {
                var model = _app.Get<ISyncWebServiceModel>();

                // The catalogue does not register this key, so no session is opened and the
                // service's refusal is collected as an error.
                Assert.False(OpenSession(model, "ab-ffffffffffff"));
                Assert.Null(_app.Run(() => model.SessionId));
                Assert.Contains(_app.Get<ISyncErrorCollector>().Errors, e => e.Contains("Invalid security key"));
            }
        }

        [Fact]
        public void FailedRequestIsRetriedAsTheAppOptionsSay()
        {
            // a port that takes each connection and closes it: every try fails and is counted
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port.
            listener.Start();
            var tries = 0;
            // The accept loop ends when listener.Stop in the finally block makes AcceptTcpClient
            // throw; either exception type quietly ends the thread. Interlocked is used because
            // tries is read on the test thread.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        Interlocked.Increment(ref tries);
                        client.Close();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            try
            {
                // With no Service here, the options are written directly to point the app at this
                // listener.
                Service.WriteOptions("device_options.xml", "SyncServiceAddress", string.Format("http://127.0.0.1:{0}/v3/syncsvc.asmx", ((IPEndPoint)listener.LocalEndpoint).Port));
                Service.WriteOptions("app_options.xml", "WSRequestMaxRetries", 2, "WSRequestMaxRetryDelayMs", 10);
                var model = _app.Get<ISyncWebServiceModel>();

                Assert.False(OpenSession(model, SimDevice.SecurityKey));

                // Three connections: the first try plus the two retries set above.
                Assert.Equal(3, tries);
                // The retried failures together produce a single collected error.
                Assert.Single(_app.Get<ISyncErrorCollector>().Errors);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void DownloadWhoseSizeDiffersFromTheListedLengthIsRejected()
        {
            using (var service = new Service())
            {
                var model = _app.Get<ISyncWebServiceModel>();
                Assert.True(OpenSession(model, SimDevice.SecurityKey));
                // Under the app folder, so the next TestApp removes it.
                var cacheFolder = Path.Combine(TestApp.AppFolder, "downloads");
                Directory.CreateDirectory(cacheFolder);
                // Leaving out the settings file keeps the catalogue order, so files[0] is FD-100
                // and files[1] is FW-1; each item keeps the ByteLength listed by the service.
                var files = GetAvailableFiles(model).Where(f => f.FileType != FileTypes.DeviceSettings).Select(f => new FileInfoItem(f)
                {
                    LocalDataFilePath = Path.Combine(cacheFolder, f.FileID),
                    LocalMetadataFilePath = Path.Combine(cacheFolder, f.FileID + ".xml")
                }).ToList();
                // Appended after the list was fetched, the space makes the served fandeck one byte
                // longer than its listed length.
                File.AppendAllText(Path.Combine(service.DataDir, "fandeck.cxf"), " ");

                var downloadModel = _app.Get<ISyncDownloadModel>();
                _app.RunToEnd(end => downloadModel.BeginFileDownloads(files, end));

                // The rejected download leaves no data file, and its error names the fandeck's
                // description.
                Assert.False(File.Exists(files[0].LocalDataFilePath));
                Assert.Contains(_app.Get<ISyncErrorCollector>().Errors, e => e.Contains("Interior Colors"));
                // The firmware download still completes and is marked as cached, so one rejected
                // file does not stop the others.
                Assert.Equal(File.ReadAllBytes(Path.Combine(service.DataDir, "firmware.bin")), File.ReadAllBytes(files[1].LocalDataFilePath));
                Assert.True(files[1].IsInLocalCache);
            }
        }

        private bool OpenSession(ISyncWebServiceModel model, string securityKey)
        {
            var isOpen = false;
            // The callback's bool is the result, stored before end releases the wait.
            _app.RunToEnd(end => model.BeginOpenSession(SimDevice.Id, securityKey, r => { isOpen = r; end(); }));
            return isOpen;
        }

        private WelroLio.Capsure.SyncWebService.FileInfo[] GetAvailableFiles(ISyncWebServiceModel model)
        {
            WelroLio.Capsure.SyncWebService.FileInfo[] files = null;
            // The callback's first argument is ignored; only the file array is returned, and it is
            // null if the callback passes none.
            _app.RunToEnd(end => model.BeginGetAvailableFiles(SimDevice.Id, (r, f) => { files = f; end(); }));
            return files;
        }

        /// <summary>
        /// The replacement sync service on a free loopback port, serving a fandeck, a firmware and a settings file to the
        /// simulated device; the app's device options point at it.
        /// </summary>
        internal sealed class Service : IDisposable
        {
            /// <summary>
            /// The tolerance 2.5 and offset 0.5 are what SyncTests expects in the device state
            /// after a full sync; the fandeck ID FD100 is FD-100's SKU.
            /// </summary>
            public const string Settings = "<DeviceSettings><MatchPerformanceTolerance>2.5</MatchPerformanceTolerance><PriorityFandeck><ID>FD100</ID><Offset>0.5</Offset></PriorityFandeck>"
                                         + "<DeltaEWeights><L>1</L><C>1</C><H>1</H></DeltaEWeights></DeviceSettings>";

            private readonly server::SyncService.SyncServiceHost _host = new server::SyncService.SyncServiceHost();

            public Service(string extraFileType = null)
            {
                // A new folder per instance, so services never share data files.
                DataDir = Path.Combine(Path.GetTempPath(), "capsure-service-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(DataDir);
                // A minimal CxF file whose PaletteId tag carries the fandeck's catalogue id.
                File.WriteAllText(Path.Combine(DataDir, "fandeck.cxf"), "<cc:CxF xmlns:cc=\"http://colorexchangeformat.com/CxF3-core\"><cc:FileInformation>"
                                  + "<cc:Tag Name=\"PaletteId\" Value=\"FD-100\"/></cc:FileInformation><cc:Resources/></cc:CxF>");
                File.WriteAllBytes(Path.Combine(DataDir, "firmware.bin"), Encoding.ASCII.GetBytes("CAPSURE firmware 1.10"));
                File.WriteAllText(Path.Combine(DataDir, "settings.xml"), Settings);
                // Three files plus a Device element that registers SimDevice.Id with its key.
                var catalogue = new XElement("Catalogue",
                    CatalogueFile("Fandeck", "FD-100", "Interior Colors", "1.20", "fandeck.cxf"),
                    CatalogueFile("Firmware", "FW-1", "Firmware", "1.10", "firmware.bin"),
                    CatalogueFile("DeviceSettings", "DS-1", "Settings", "1.00", "settings.xml"),
                    new XElement("Device", new XAttribute("Id", SimDevice.Id), new XAttribute("SecurityKey", SimDevice.SecurityKey), new XAttribute("Registered", true)));
                // The extra entry points at missing.bin, which is never written.
                if (extraFileType != null)
                    catalogue.Add(CatalogueFile(extraFileType, "X-1", "Missing data", "1.00", "missing.bin"));
                catalogue.Save(Path.Combine(DataDir, "catalogue.xml"));

                // A free port is found by binding port 0 and releasing it, and the host is then
                // started on that number.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                _host.Start(port, DataDir);
                // Points the device options at the host and sets ShouldShowUpdateListBeforeSync to
                // false.
                WriteOptions("device_options.xml", "SyncServiceAddress", _host.ServiceAddress, "ShouldShowUpdateListBeforeSync", false);
                // One retry with a delay of at most 10 ms keeps failing requests short.
                WriteOptions("app_options.xml", "WSRequestMaxRetries", 1, "WSRequestMaxRetryDelayMs", 10);
            }

            public string DataDir { get; private set; }

            private static XElement CatalogueFile(string type, string id, string description, string version, string dataFile)
            {
                // The SKU is the id without hyphens, e.g. "FD-100" becomes "FD100".
                return new XElement("File", new XAttribute("Type", type), new XAttribute("Id", id), new XAttribute("SKU", id.Replace("-", "")),
                                    new XAttribute("Description", description), new XAttribute("Version", version), new XAttribute("Date", "2026-01-01"),
                                    new XAttribute("DataFile", dataFile));
            }

            /// <summary>
            /// Writes an options file of the app (name, value, name, value...), before the app first reads it.
            /// </summary>
            public static void WriteOptions(string fileName, params object[] keyValues)
            {
                // Used for the xsi:type attribute on each value.
                XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                var options = new XElement("Options", new XAttribute(XNamespace.Xmlns + "xsi", xsi), new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"));
                // Arguments are read in pairs, key at i and value at i + 1; an odd count makes
                // keyValues[i + 1] throw.
                for (var i = 0; i < keyValues.Length; i += 2)
                {
                    var value = keyValues[i + 1];
                    // For example, 10 is written as xsd:int, false as xsd:boolean, and an address
                    // string as xsd:string.
                    var type = value is int ? "xsd:int" : value is bool ? "xsd:boolean" : "xsd:string";
                    options.Add(new XElement("Option", new XAttribute("Key", keyValues[i]),
                                             new XElement("Value", new XAttribute(xsi + "type", type), value is bool ? value.ToString().ToLowerInvariant() : value)));
                }
                // The app folder may not exist yet, since TestApp deletes it.
                Directory.CreateDirectory(TestApp.AppFolder);
                // Saving replaces any earlier file of the same name, so a later call discards the
                // options written before it rather than merging with them.
                options.Save(Path.Combine(TestApp.AppFolder, fileName));
            }

            public void Dispose()
            {
                // The host is stopped before its data folder is deleted.
                _host.Stop();
                Directory.Delete(DataDir, true);
            }
        }
    }
}
