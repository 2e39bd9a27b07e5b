using System;
using System.IO;
using System.Linq;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.SyncWebService;
using XRite.DeviceServices;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    /// <summary>
    /// Uploading and decompressing a cached file, from the point where the user has chosen its metadata file (as DeviceFileLoader does).
    /// </summary>
    public class FileTests : IDisposable
    {
        private readonly TestApp _app = new TestApp();
        private readonly DeviceAndServiceRig _rig;
        private readonly string _metadataPath;

        /// <summary>
        /// Every test starts from one cached fan deck, "FD-100" version "1.20". The returned
        /// metadata path stands for the file the user picks.
        /// </summary>
        public FileTests()
        {
            _rig = new DeviceAndServiceRig(_app);
            _metadataPath = _rig.WriteCacheEntry(FileTypes.Fandeck, "FD-100", "1.20", DeviceAndServiceRig.FandeckData);
        }

        public void Dispose()
        {
            _rig.Dispose();
            _app.Dispose();
        }

        [Fact]
        public void UploadedCachedFileReachesTheDevice()
        {
            _rig.Connect();
            var fileInfo = _app.Get<IFileLocalCacheModel>().LoadFileInfoItemFromMetadataPath(_metadataPath);
            // Nothing here decides the sync actions, so they are set as a sync would leave them.
            fileInfo.NextSyncAction = FileSyncActions.SyncFromLocalCacheToDevice;
            fileInfo.NextSyncRebootAction = FileSyncRebootActions.RebootAfterUpload;
            var updateModel = _app.Get<ISyncDeviceFileUpdateModel>();

            _app.RunToEnd(end => updateModel.UploadFileToActiveDevice(fileInfo, end));

            var deviceFile = SimulatedDeviceState.Load(_rig.DeviceFolder).Files.Single();
            Assert.Contains(deviceFile.Info, value => value.Name == "FileID" && value.Value == "FD-100");
            // The simulated device keeps each file's data at "files/<DeviceFileID>.bin".
            Assert.Equal(DeviceAndServiceRig.FandeckData, File.ReadAllBytes(Path.Combine(_rig.DeviceFolder, "files", deviceFile.DeviceFileID + ".bin")));
            Assert.False(_app.Get<ISyncErrorCollector>().HasErrors);
        }

        [Fact]
        public void DecompressedCachedFileEqualsTheOriginalData()
        {
            var compressor = _app.Get<ISyncFileDataCompressor>();
            var fileInfo = _app.Get<IFileLocalCacheModel>().LoadFileInfoItemFromMetadataPath(_metadataPath);
            var outputPath = Path.Combine(_rig.Folder, "Output.data");

            compressor.WriteBytesToFile(compressor.ReadBytesFromFile(fileInfo), outputPath, false);

            // The cache holds the data compressed, so the raw file differs from the original and
            // only the decompressed output equals it.
            Assert.NotEqual(DeviceAndServiceRig.FandeckData, File.ReadAllBytes(fileInfo.LocalDataFilePath));
            Assert.Equal(DeviceAndServiceRig.FandeckData, File.ReadAllBytes(outputPath));
        }

        [Fact]
        public void UnreadableCachedFileIsDroppedFromTheCache()
        {
            var fileInfo = _app.Get<IFileLocalCacheModel>().LoadFileInfoItemFromMetadataPath(_metadataPath);
            // Data that cannot be decompressed gives null. The entry is also removed: its metadata
            // file is deleted and it is no longer marked as cached.
            File.WriteAllText(fileInfo.LocalDataFilePath, "not compressed");

            Assert.Null(_app.Get<ISyncFileDataCompressor>().ReadBytesFromFile(fileInfo));
            Assert.False(File.Exists(_metadataPath));
            Assert.False(fileInfo.IsInLocalCache);
        }
    }
}
