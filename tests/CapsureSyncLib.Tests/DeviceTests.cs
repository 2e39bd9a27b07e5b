/*
 * Tests the app's device layer against the simulated device. Each test gets a new TestApp and a
 * SimDevice that is already connected and holds one fandeck file with device file id "1", id
 * FD-100, version 1.20 and three bytes. The tests send commands through the tracker, the command
 * sender or the models, then check the result, collected errors, or device.xml re-read through
 * SimDevice.State. SimDevice repeats DeviceAndServiceRig's connect steps, but stores files on the
 * device rather than measurements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Device;
using XRite.DeviceServices;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so no app or device carries over
        /// between tests.
        /// </summary>
        private readonly TestApp _app = new TestApp();
        private readonly SimDevice _device;

        public DeviceTests()
        {
            // These values set up what later tests expect: three bytes give ByteLength 3.0, and
            // FileOnDevice turns FD-100 into SKU FD100.
            _device = new SimDevice(_app, SimDevice.FileOnDevice("1", FileTypes.Fandeck, "FD-100", "Interior Colors", "1.20", new byte[] { 1, 2, 3 }));
        }

        public void Dispose()
        {
            // The device is removed and its folder deleted before the app it was connected to is
            // disposed.
            _device.Dispose();
            _app.Dispose();
        }

        [Fact]
        public void ConnectionAndRemovalAreSeenByTheTracker()
        {
            var tracker = _app.Get<ISyncDeviceStateTracker>();
            // The SimDevice constructor already waited for HasActiveDevice, so the id can be read
            // without polling.
            Assert.Equal(SimDevice.Id, _app.Run(() => tracker.ActiveDeviceId));

            SimulatedDevice.Remove();
            SimDevice.WaitUntil(() => !_app.Run(() => tracker.HasActiveDevice));
            Assert.False(_app.Run(() => tracker.IsDeviceAvailable(SimDevice.Id)));
        }

        [Fact]
        public void CommandSentWhileTheDeviceIsAwayIsSentWhenItReturns()
        {
            var tracker = _app.Get<ISyncDeviceStateTracker>();
            SimulatedDevice.Remove();
            SimDevice.WaitUntil(() => !_app.Run(() => tracker.HasActiveDevice));

            var answered = new ManualResetEvent(false);
            var isSuccess = false;
            // While the device is away, SendCommandNamed returns false and the callback has not
            // run yet; the device state confirms the screen is still unlocked.
            Assert.False(_app.Run(() => tracker.SendCommandNamed(SimDevice.Id, "BeginSync", r => { isSuccess = r.IsSuccess; answered.Set(); })));
            Assert.False(_device.State.IsScreenLocked);

            // Reconnecting the same folder brings back the same device id, and the pending
            // BeginSync should then be delivered and answered within 10 seconds.
            SimulatedDevice.Connect(_device.Folder);
            Assert.True(answered.WaitOne(10000));
            Assert.True(isSuccess);
            Assert.True(_device.State.IsScreenLocked);
        }

        [Fact]
        public void SyncCommandsLockSetImageAndClockThenUnlock()
        {
            var sender = _app.Get<ISyncDeviceCommandSender>();
            var clock = new DateTime(2026, 1, 2, 3, 4, 5);

            // Each RunToEnd waits for its step to finish, so lock, sync image, clock and unlock
            // reach the device in that order.
            _app.RunToEnd(end => sender.BeginLockScreenForDeviceSync(SimDevice.Id, end));
            Assert.True(_device.State.IsScreenLocked);
            _app.RunToEnd(end => sender.BeginSetSyncImage(SimDevice.Id, end));
            _app.RunToEnd(end => sender.BeginSendSetClockCommand(SimDevice.Id, clock, end));
            // A single read of device.xml serves both asserts, since each State access loads the
            // file anew.
            var state = _device.State;
            Assert.True(File.Exists(Path.Combine(_device.Folder, state.SyncImageFile)));
            Assert.Equal(clock, state.Clock);

            _app.RunToEnd(end => sender.BeginUnlockScreenForDeviceSync(SimDevice.Id, end));
            Assert.False(_device.State.IsScreenLocked);
            // None of the four commands may have left an error in the collector.
            Assert.False(_app.Get<ISyncErrorCollector>().HasErrors);
        }

        [Fact]
        public void FailingCommandIsCollectedAsAnError()
        {
            var collector = _app.Get<ISyncErrorCollector>();
            var enableModel = _app.Get<ISyncDeviceFileEnableModel>();
            // Device file id "99" does not exist on the device, which only has "1", so the
            // simulated device answers with FileNotFoundCode.
            var unknownFile = new FileInfoItem { Name = "Missing deck", FileType = FileTypes.Fandeck, DeviceFileId = "99" };

            _app.RunToEnd(end => enableModel.BeginFileUpdates(SimDevice.Id, new[] { unknownFile }, end));

            // The collected message must carry both the file's Name and the device's error code.
            Assert.Contains(collector.Errors, e => e.Contains("Missing deck") && e.Contains(SimulatedDevice.FileNotFoundCode));
            // Single also checks that the device still has exactly one file, and that file stays
            // disabled.
            Assert.False(_device.State.Files.Single().Enabled);
        }

        [Fact]
        public void DeviceFilesAreReadAsFileInfoItems()
        {
            var files = _device.GetFiles();

            var file = files.Single();
            // Comparing two object arrays checks all eight fields in one assert, with the expected
            // values coming from FileOnDevice in the constructor.
            Assert.Equal(new object[] { "FD-100", "1", FileTypes.Fandeck, "Interior Colors", "FD100", "1.20", 3.0, true },
                         new object[] { file.ObjectId, file.DeviceFileId, file.FileType, file.Name, file.SKU, file.VersionDescription, file.ByteLength, file.IsOnDevice });
        }

        [Fact]
        public void HiddenCleanEmptiesTheDevice()
        {
            var tracker = _app.Get<ISyncDeviceStateTracker>();
            var isSuccess = false;

            // The callback records success before calling end, so isSuccess is set by the time
            // RunToEnd returns.
            _app.RunToEnd(end => tracker.SendCommandNamed(SimDevice.Id, "HiddenClean", r => { isSuccess = r.IsSuccess; end(); }));

            Assert.True(isSuccess);
            Assert.Empty(_device.GetFiles());
            // Besides the file list being empty, the bytes under files/ must be gone as well.
            Assert.Empty(Directory.GetFiles(Path.Combine(_device.Folder, "files")));
        }

        /// <summary>
        /// A simulated device in a folder of its own, connected to the app's device center; removed when disposed.
        /// </summary>
        internal sealed class SimDevice : IDisposable
        {
            /// <summary>
            /// Every command in these tests is addressed to this id, the one saved in device.xml.
            /// </summary>
            public const string Id = "CAP-0001";
            public const string ChipId = "AB0123456789ABCD";
            public const string SecurityKey = "ab-0123456789ab";

            private readonly TestApp _app;

            public SimDevice(TestApp app, params KeyValuePair<SimulatedDeviceFile, byte[]>[] files)
            {
                _app = app;
                Folder = Path.Combine(Path.GetTempPath(), "capsure-device-" + Guid.NewGuid().ToString("N"));
                var state = new SimulatedDeviceState { DeviceId = Id, ChipId = ChipId, SerialNumber = "123456", FirmwareVersion = "1.00" };
                // The files subfolder is created even when no files are given, and each file's
                // bytes go to files/<DeviceFileID>.bin.
                Directory.CreateDirectory(Path.Combine(Folder, "files"));
                foreach (var file in files)
                {
                    state.Files.Add(file.Key);
                    File.WriteAllBytes(Path.Combine(Folder, "files", file.Key.DeviceFileID + ".bin"), file.Value);
                }
                // Saved only after every file has been added, so device.xml lists them all when
                // the device connects.
                state.Save(Folder);

                var tracker = app.Get<ISyncDeviceStateTracker>();
                var deviceCenter = app.Get<IDeviceCenter>();
                app.Run(deviceCenter.Start);
                SimulatedDevice.Connect(Folder);
                // Same order as the rig: start the device center, connect, then poll the tracker
                // for up to 10 seconds.
                WaitUntil(() => app.Run(() => tracker.HasActiveDevice));
            }

            public string Folder { get; private set; }

            public SimulatedDeviceState State
            {
                // Loads device.xml on every access, so each read shows the device's latest save as
                // a new object.
                get { return SimulatedDeviceState.Load(Folder); }
            }

            public static KeyValuePair<SimulatedDeviceFile, byte[]> FileOnDevice(string deviceFileId, FileTypes type, string fileId, string name, string version, byte[] bytes)
            {
                // The SKU is the id without hyphens ("FD-100" gives "FD100"), and FileType is the
                // enum's name.
                var info = new Dictionary<string, string> { { "FileID", fileId }, { "FileType", type.ToString() }, { "Description", name }, { "SKU", fileId.Replace("-", "") }, { "VersionString", version } };
                var file = new SimulatedDeviceFile { DeviceFileID = deviceFileId, Info = info.Select(p => new SimulatedDeviceValue { Name = p.Key, Value = p.Value }).ToList() };
                return new KeyValuePair<SimulatedDeviceFile, byte[]>(file, bytes);
            }

            /// <summary>
            /// The device's files as the app reads them (GetFiles, converted).
            /// </summary>
            public List<FileInfoItem> GetFiles()
            {
                var tracker = _app.Get<ISyncDeviceStateTracker>();
                var converter = _app.Get<IDeviceGetFilesResponseConverter>();
                List<FileInfoItem> files = null;
                // The response is converted inside the callback before end is called, so files is
                // filled by the time RunToEnd returns.
                _app.RunToEnd(end => tracker.SendCommandNamed(Id, "GetFiles", r => { files = converter.ConvertResponse(r); end(); }));
                return files;
            }

            public static void WaitUntil(Func<bool> condition, int timeoutSeconds = 10)
            {
                // The deadline is measured in UTC wall-clock time; the default of 10 seconds
                // matches the rig's fixed limit.
                var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
                while (!condition())
                {
                    Assert.True(DateTime.UtcNow < end, "The condition was not met in time.");
                    Thread.Sleep(20);
                }
            }

            public void Dispose()
            {
                // The device is removed before its folder is deleted.
                SimulatedDevice.Remove();
                Directory.Delete(Folder, true);
            }
        }
    }
}
