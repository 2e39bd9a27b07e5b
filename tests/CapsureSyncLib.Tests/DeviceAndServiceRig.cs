/*
 * Sets up a simulated device and a local sync web service that share one temp folder, with device
 * files under "device" and server files under "server". The constructor only creates the folders.
 * StartService writes the server's catalogue and data files, starts the host on a free loopback
 * port and points the app at it through device_options.xml. Connect saves the device state,
 * connects the device and waits until the app's tracker reports it. FullSync and WriteCacheEntry
 * then drive the app against that setup, and Dispose removes the device, stops the host and
 * deletes the whole folder.
 */
extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Device;
using XRite.DeviceServices;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    /// <summary>
    /// A simulated device in a temp folder and, once started, the replacement sync service offering that device a
    /// fandeck (FD-100, SKU FD100, colour "Sky Blue") and a firmware; the app syncs without the confirm list.
    /// </summary>
    internal sealed class DeviceAndServiceRig : IDisposable
    {
        /// <summary>
        /// The catalogue's Device entry and the state saved in Connect both use this id, so the
        /// service recognises the connected device.
        /// </summary>
        public const string DeviceId = "CAP-0001";

        /// <summary>
        /// The CxF PaletteId tag and description match the catalogue's FD-100 entry, and
        /// StartService writes these bytes as fandeck.cxf, the DataFile that entry names.
        /// </summary>
        public static readonly byte[] FandeckData = Encoding.UTF8.GetBytes(
            "<cc:CxF xmlns:cc=\"http://colorexchangeformat.com/CxF3-core\"><cc:FileInformation><cc:Description>Interior Colors</cc:Description>" +
            "<cc:Tag Name=\"PaletteId\" Value=\"FD-100\"/></cc:FileInformation><cc:Resources><cc:ObjectCollection><cc:Object Name=\"Sky Blue\" Id=\"1\">" +
            "<cc:ColorValues><cc:ColorCIELab><cc:L>70</cc:L><cc:A>-5</cc:A><cc:B>-30</cc:B></cc:ColorCIELab></cc:ColorValues></cc:Object>" +
            "</cc:ObjectCollection></cc:Resources></cc:CxF>");

        private readonly TestApp _app;
        /// <summary>
        /// Stays null until StartService runs, which is why Dispose checks it before stopping the
        /// host.
        /// </summary>
        private server::SyncService.SyncServiceHost _host;

        public DeviceAndServiceRig(TestApp app)
        {
            _app = app;
            // A fresh GUID gives every rig its own folder, so rigs never read each other's
            // device.xml or catalogue.
            Folder = Path.Combine(Path.GetTempPath(), "capsure-color-" + Guid.NewGuid().ToString("N"));
            // Creating ServerFolder also creates Folder; DeviceFolder is only created by
            // state.Save in Connect.
            Directory.CreateDirectory(ServerFolder);
        }

        public string Folder { get; private set; }

        public string DeviceFolder
        {
            get { return Path.Combine(Folder, "device"); }
        }

        private string ServerFolder
        {
            get { return Path.Combine(Folder, "server"); }
        }

        public void StartService()
        {
            // Starts at fandeck version 1.20, and a test can rewrite the catalogue later with
            // another version.
            WriteCatalogue("1.20");
            File.WriteAllBytes(Path.Combine(ServerFolder, "fandeck.cxf"), FandeckData);
            File.WriteAllBytes(Path.Combine(ServerFolder, "firmware.bin"), new byte[] { 1, 2, 3, 4 });

            // Binding to port 0 makes the system choose a free loopback port; the listener is
            // stopped before the host starts so the host can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _host = new server::SyncService.SyncServiceHost();
            _host.Start(port, ServerFolder);

            // Written after the host starts because ServiceAddress is only known once the host has
            // a port.
            Directory.CreateDirectory(TestApp.AppFolder);
            File.WriteAllText(Path.Combine(TestApp.AppFolder, "device_options.xml"),
                "<Options xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                "<Option Key=\"SyncServiceAddress\"><Value xsi:type=\"xsd:string\">" + _host.ServiceAddress + "</Value></Option>" +
                "<Option Key=\"ShouldShowUpdateListBeforeSync\"><Value xsi:type=\"xsd:boolean\">false</Value></Option></Options>");
        }

        /// <summary>
        /// The service reads its catalogue afresh on each request.
        /// </summary>
        public void WriteCatalogue(string fandeckVersion)
        {
            // Lists fandeck FD-100 at the given version, firmware FW-2 at 2.00 and the device with
            // its security key; both files point at data files StartService wrote.
            File.WriteAllText(Path.Combine(ServerFolder, "catalogue.xml"),
                "<Catalogue><File Type=\"Fandeck\" Id=\"FD-100\" SKU=\"FD100\" Description=\"Interior Colors\" Version=\"" + fandeckVersion +
                "\" Date=\"2012-05-01\" DataFile=\"fandeck.cxf\"/><File Type=\"Firmware\" Id=\"FW-2\" SKU=\"FW2\" Description=\"Firmware\" " +
                "Version=\"2.00\" Date=\"2012-05-01\" DataFile=\"firmware.bin\"/><Device Id=\"" + DeviceId + "\" SecurityKey=\"ab-0123456789ab\"/></Catalogue>");
        }

        /// <summary>
        /// Connects a device holding the measurements and the audio files they name (each holding its own name), and waits until the app sees it.
        /// </summary>
        public void Connect(params SimulatedMeasurement[] measurements)
        {
            // Firmware 1.00 on the device is lower than the catalogue's 2.00.
            var state = new SimulatedDeviceState { DeviceId = DeviceId, ChipId = "AB0123456789ABCD", SerialNumber = "123456", FirmwareVersion = "1.00" };
            state.Measurements.AddRange(measurements);
            state.Save(DeviceFolder);
            // Each audio file holds its own name as text: a measurement with AudioFile "a.wav"
            // gets a file a.wav containing "a.wav".
            foreach (var audioFile in measurements.Select(m => m.AudioFile).Where(f => f != null))
                File.WriteAllText(Path.Combine(DeviceFolder, audioFile), audioFile);

            var tracker = _app.Get<ISyncDeviceStateTracker>();
            var deviceCenter = _app.Get<IDeviceCenter>();
            // The device center is started on the app's thread before the device connects, and the
            // tracker is then polled the same way until it has an active device.
            _app.Run(deviceCenter.Start);
            SimulatedDevice.Connect(DeviceFolder);
            WaitUntil(() => _app.Run(() => tracker.HasActiveDevice));
        }

        public void FullSync()
        {
            var syncModel = _app.Get<ISyncModel>();
            // BeginFullSync is given RunToEnd's end callback, and the result is checked only after
            // that callback has run.
            _app.RunToEnd(end => syncModel.BeginFullSync(end));
            Assert.Equal(SyncResults.FinishedWithSuccess, syncModel.LastSyncResult);
        }

        /// <summary>
        /// Writes a cache entry (metadata and data, compressed where its type is) as a download does; returns the metadata path.
        /// </summary>
        public string WriteCacheEntry(FileTypes fileType, string fileId, string version, byte[] data)
        {
            // The metadata file is fileId.xml in the cache-root subfolder for the file type, and
            // the data goes beside it with the extension changed to .data.
            var metadataPath = _app.Get<ISyncAppFileUtility>().GetFileInSpecialSyncAppFolderSubDir(SpecialSyncAppFolders.CacheRoot, fileType, fileId + ".xml");
            // ByteLength is the uncompressed length, and Description simply repeats the id.
            var fileInfo = new SyncWebService.FileInfo { FileType = fileType, FileID = fileId, Description = fileId, VersionString = version, ByteLength = data.Length };
            _app.Get<IFileLocalCacheModel>().WriteFileInfoToFile(metadataPath, fileInfo);
            // FileInfoItem decides from the file info whether the bytes are written compressed.
            _app.Get<ISyncFileDataCompressor>().WriteBytesToFile(data, Path.ChangeExtension(metadataPath, ".data"), new FileInfoItem(fileInfo).IsCompressed);
            return metadataPath;
        }

        /// <summary>
        /// Checks the condition before any sleep, so a condition that is already true returns at
        /// once; otherwise it retries every 20 ms and fails the test after 10 seconds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.ElapsedMilliseconds < 10000, "The condition was not met in time.");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Folder holds both the device and the server files, so it is deleted last, after the
            // device is removed and the host stopped.
            SimulatedDevice.Remove();
            if (_host != null)
                _host.Stop();
            Directory.Delete(Folder, true);
        }
    }
}
