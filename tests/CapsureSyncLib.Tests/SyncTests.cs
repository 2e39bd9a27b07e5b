/*
 * Tests full sync and file-info sync between a simulated device and a local replacement sync
 * service. Each test gets a fresh TestApp, then opens a Service and a SimDevice in using blocks,
 * so both are torn down before xUnit disposes the app. The tests resolve models and read their
 * state on the app's dispatcher thread through _app.Get and _app.Run. Asynchronous Begin… calls go
 * through _app.RunToEnd, which blocks the test thread until the work calls back. Checks cover what
 * lands on the device and in the cache, how the online, cache and device lists merge into a next
 * action, and that failures end up in ISyncErrorCollector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Capsure.UI;
using XRite.DeviceServices;
using Xunit;
using Service = WelroLio.Capsure.Tests.WebServiceTests.Service;
using SimDevice = WelroLio.Capsure.Tests.DeviceTests.SimDevice;

namespace WelroLio.Capsure.Tests
{
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so every test starts from an
        /// emptied app folder and a reset container.
        /// </summary>
        private readonly TestApp _app = new TestApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        [Fact]
        public void FullSyncBringsTheDeviceInStepAndASecondOneUploadsNothing()
        {
            using (var service = new Service())
            using (var device = new SimDevice(_app))
            {
                var sync = _app.Get<ISyncModel>();
                // BeginFullSync is passed as an Action<Action>: RunToEnd hands it the end callback
                // and fails the test if that callback is not called within the default 60000 ms.
                _app.RunToEnd(sync.BeginFullSync);

                Assert.Equal(SyncResults.FinishedWithSuccess, _app.Run(() => sync.LastSyncResult));
                var state = device.State;
                // Keys are the catalogue ids taken from each file's "FileID" info value; Single
                // and ToDictionary throw if a file lacks that value or an id appears twice, so a
                // duplicated upload also fails here.
                var deviceFiles = state.Files.ToDictionary(f => f.Info.Single(v => v.Name == "FileID").Value);
                Assert.Equal(new[] { "DS-1", "FD-100", "FW-1" }, deviceFiles.Keys.OrderBy(k => k));
                // Each served data file must equal, byte for byte, the device's copy, which is
                // stored as "files/<DeviceFileID>.bin" under the device folder.
                foreach (var file in new Dictionary<string, string> { { "FD-100", "fandeck.cxf" }, { "FW-1", "firmware.bin" }, { "DS-1", "settings.xml" } })
                    Assert.Equal(File.ReadAllBytes(Path.Combine(service.DataDir, file.Value)), File.ReadAllBytes(Path.Combine(device.Folder, "files", deviceFiles[file.Key].DeviceFileID + ".bin")));
                Assert.True(deviceFiles["FD-100"].Enabled);
                // The preferred fandeck is stored as the id the device gave the file, not the
                // catalogue id "FD-100".
                Assert.Equal(deviceFiles["FD-100"].DeviceFileID, state.PreferredFandeck);
                // The expected texts come from double.ToString under the current culture and must
                // match the 2.5 tolerance and 0.5 offset in Service.Settings.
                Assert.Equal(new[] { 2.5.ToString(), 0.5.ToString() }, new[] { "MatchPerformanceTolerance", "PriorityFandeckOffset" }.Select(n => state.DeltaE.Single(v => v.Name == n).Value));
                // Accepts a device clock within the minute before this check, so the sync must
                // have set the clock from the host's local time.
                Assert.InRange(state.Clock, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.False(state.IsScreenLocked);
                // The local cache holds exactly one "<catalogue id>.data" file per downloaded
                // file, found in any subfolder of Cache.
                Assert.Equal(new[] { "DS-1.data", "FD-100.data", "FW-1.data" },
                             Directory.GetFiles(Path.Combine(TestApp.AppFolder, "Cache"), "*.data", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n));

                // Snapshot of the device files and their write times; an equal snapshot after the
                // second sync means no file was rewritten, added or removed.
                var written = WriteTimes(device.Folder);
                _app.RunToEnd(sync.BeginFullSync);

                Assert.Equal(SyncResults.FinishedWithSuccess, _app.Run(() => sync.LastSyncResult));
                Assert.Equal(written, WriteTimes(device.Folder));
            }
        }

        [Fact]
        public void RebootsOfTheSyncAtConnectionKeepTheWebSessionAndTheDeviceLeavingClosesIt()
        {
            using (new Service())
            {
                // The test never begins a sync itself. Once this view model is resolved,
                // connecting the device alone has to lead to a successful sync.
                _app.Get<ISyncProcessViewModel>();
                var sync = _app.Get<ISyncModel>();
                var webService = _app.Get<ISyncWebServiceModel>();
                using (new SimDevice(_app))
                {
                    // WaitUntil polls from the test thread, and each check reads the result on the
                    // dispatcher thread.
                    SimDevice.WaitUntil(() => _app.Run(() => sync.LastSyncResult) == SyncResults.FinishedWithSuccess, 60);
                    Assert.NotNull(_app.Run(() => webService.SessionId));

                    // Removing the simulated device has to close the web session, which shows as
                    // SessionId going back to null.
                    SimulatedDevice.Remove();
                    SimDevice.WaitUntil(() => _app.Run(() => webService.SessionId) == null);
                }
            }
        }

        [Fact]
        public void FileInfoSyncMergesOnlineAndDeviceFiles()
        {
            using (var service = new Service())
            using (new SimDevice(_app, SimDevice.FileOnDevice("1", FileTypes.Fandeck, "FD-100", "Interior Colors", "1.20", new byte[] { 1 })))
            {
                var model = _app.Get<IFileInfoSyncAndExportMeasModel>();
                var fileInfoSyncModel = _app.Get<IFileInfoSyncModel>();
                var isSyncInProgressSeen = new List<bool>();
                // The handler is attached on the dispatcher thread and records the value at each
                // IsSyncInProgress change; exactly one true followed by one false is expected.
                _app.Run(() => fileInfoSyncModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsSyncInProgress")
                        isSyncInProgressSeen.Add(fileInfoSyncModel.IsSyncInProgress);
                });
                _app.RunToEnd(end => model.BeginSync(FileInfoSyncTypes.FullFileInfoSync, end));

                Assert.Equal(new[] { true, false }, isSyncInProgressSeen);
                Assert.Equal(SyncResults.FinishedWithSuccess, _app.Run(() => model.LastSyncResult));
                var fileInfoModel = _app.Get<IFileInfoModel>();
                // Keyed by ObjectId, which is the catalogue id.
                var files = _app.Run(() => fileInfoModel.GetSyncAvailableFiles(SimDevice.Id).ToDictionary(f => f.ObjectId));
                // FD-100 is at version 1.20 both on the device and online, so nothing is left to
                // do for it.
                Assert.Equal(FileSyncActions.NoAction, files["FD-100"].NextSyncAction);
                Assert.True(files["FD-100"].IsOnDevice && files["FD-100"].IsOnline);
                // FW-1 and DS-1 exist only online, so both must be downloaded into the cache and
                // then sent to the device.
                Assert.Equal(FileSyncActions.SyncFromOnlineToLocalCacheAndDevice, files["FW-1"].NextSyncAction);
                Assert.Equal(FileSyncActions.SyncFromOnlineToLocalCacheAndDevice, files["DS-1"].NextSyncAction);

                // a failed request for the online files keeps the rights that the last list gave
                File.Delete(Path.Combine(service.DataDir, "firmware.bin"));
                // The service can no longer serve the firmware data, so this second sync ends with
                // an error.
                _app.RunToEnd(end => model.BeginSync(FileInfoSyncTypes.FullFileInfoSync, end));

                Assert.Equal(SyncResults.FinishedWithError, _app.Run(() => model.LastSyncResult));
                // FW-1 stays authorized from the first, successful list.
                Assert.Contains("FW-1", _app.Run(() => _app.Get<IDeviceFileRightsModel>().GetAuthorizedFileIds(SimDevice.Id)));
            }
        }

        /// <summary>
        /// Arguments: device, cache and online version of FW-1, whether the online file requires
        /// purchase, and the expected action; a null version leaves FW-1 out of that source.
        /// </summary>
        [Theory]
        [InlineData(null, null, "1.00", false, FileSyncActions.SyncFromOnlineToLocalCacheAndDevice)] // new online file
        [InlineData("1.00", "1.00", "1.10", false, FileSyncActions.SyncFromOnlineToLocalCacheAndDevice)] // newer online version
        [InlineData("1.00", null, null, false, FileSyncActions.NoAction)] // only on the device
        [InlineData(null, null, "1.00", true, FileSyncActions.NoAction)] // not authorized
        [InlineData("1.00", "1.10", "1.10", false, FileSyncActions.SyncFromLocalCacheToDevice)] // local cache already current
        public void NextSyncActionFollowsTheVersionsAndRights(string deviceVersion, string cacheVersion, string onlineVersion, bool requiresPurchase, FileSyncActions expected)
        {
            var fileInfoModel = _app.Get<IFileInfoModel>();
            var merger = _app.Get<IFileInfoMerger>();
            var files = _app.Run(() =>
            {
                // All three lists are set and merged in one dispatcher call, because the models
                // live on that thread.
                fileInfoModel.SetDeviceFiles(SimDevice.Id, Items(deviceVersion, f => { f.IsOnDevice = true; f.DeviceFileId = "1"; }));
                fileInfoModel.SetLocalCachedFiles(SimDevice.Id, Items(cacheVersion, f => f.IsInLocalCache = true));
                fileInfoModel.SetOnlineFiles(SimDevice.Id, onlineVersion == null ? new SyncWebService.FileInfo[0] : new[]
                {
                    new SyncWebService.FileInfo { FileType = FileTypes.Firmware, FileID = "FW-1", Description = "Firmware", VersionString = onlineVersion, RequiresPurchase = requiresPurchase }
                });
                // For example, the row "1.00", "1.00", "1.10" merges device and cache 1.00 with
                // online 1.10, giving a download from online.
                return merger.GetSyncAvailableFilesForDevice(SimDevice.Id);
            });

            // Every row describes only FW-1, so the merged list must hold exactly one entry
            // whatever sources it came from.
            Assert.Equal(expected, files.Single().NextSyncAction);
        }

        [Fact]
        public void CatalogueFileWithoutDataEndsTheSyncWithTheErrorCollected()
        {
            // "Fandeck" adds catalogue file X-1, whose data file missing.bin is never written, so
            // the service has nothing to send for it.
            using (new Service("Fandeck"))
            using (var device = new SimDevice(_app))
            {
                var sync = _app.Get<ISyncModel>();
                _app.RunToEnd(sync.BeginFullSync);

                Assert.Equal(SyncResults.FinishedWithError, _app.Run(() => sync.LastSyncResult));
                Assert.NotEmpty(_app.Get<ISyncErrorCollector>().Errors);
                // Even on error, the sync must not leave the device screen locked.
                Assert.False(device.State.IsScreenLocked);
            }
        }

        [Fact]
        public void DownloadThatCannotBeWrittenIsCollectedAndTheSyncEnds()
        {
            using (new Service())
            using (new SimDevice(_app))
            {
                // A directory at the path where FD-100's cache data file goes makes writing that
                // download fail.
                Directory.CreateDirectory(Path.Combine(_app.Get<ISyncDownloadInfoUtility>().SyncCacheRootPath, "Fandecks", "FD-100.data"));
                var sync = _app.Get<ISyncModel>();
                _app.RunToEnd(sync.BeginFullSync);

                Assert.Equal(SyncResults.FinishedWithError, _app.Run(() => sync.LastSyncResult));
                // The collected error names the fandeck by its description, "Interior Colors".
                Assert.Contains(_app.Get<ISyncErrorCollector>().Errors, e => e.Contains("Interior Colors"));
            }
        }

        /// <summary>
        /// Builds zero or one FW-1 firmware item: empty when version is null, otherwise one item
        /// adjusted by set before it is added.
        /// </summary>
        private static List<FileInfoItem> Items(string version, Action<FileInfoItem> set)
        {
            var items = new List<FileInfoItem>();
            if (version != null)
            {
                var item = new FileInfoItem(FileTypes.Firmware, "FW-1", "Firmware", version);
                set(item);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Maps the full path of each file under "files" to its UTC last write time, so two
        /// snapshots compare by path and time.
        /// </summary>
        private static Dictionary<string, DateTime> WriteTimes(string folder)
        {
            return Directory.GetFiles(Path.Combine(folder, "files")).ToDictionary(f => f, File.GetLastWriteTimeUtc);
        }
    }
}
