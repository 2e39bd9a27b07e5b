/*
 * Exercises offline cache back-up and restore. It covers full round trips through the offline
 * cache sync model, the folder compressor used directly with the cache archive processor, the
 * choice of cached files to refresh before a back-up, and the offline-mode check that guards the
 * back-up feature. Tests seed the cache either with a full sync against the rig's service or by
 * writing entries directly. A fixed path answer takes the place of the archive dialog.
 */
using System;
using System.IO;
using System.Linq;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Capsure.UI;
using WelroLio.Core.Compression;
using WelroLio.Core.Config;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    /// <summary>
    /// Back-up and restore of the offline cache, in the parts that run without the archive path dialog.
    /// </summary>
    public class OfflineCacheTests : IDisposable
    {
        private readonly TestApp _app = new TestApp();
        private readonly DeviceAndServiceRig _rig;

        public OfflineCacheTests()
        {
            _rig = new DeviceAndServiceRig(_app);
        }

        public void Dispose()
        {
            _rig.Dispose();
            _app.Dispose();
        }

        [Fact]
        public void BackUpThenRestoreBringsBackTheCachedFilesOfTheDevice()
        {
            _rig.StartService();
            _rig.Connect();
            _rig.FullSync();
            var archivePath = Path.Combine(_rig.Folder, "backups", "backup.zip");
            // Registering this instance before the model is fetched makes the model take its
            // archive path from ArchivePathAnswer instead of a dialog.
            InjectionContainer.RegisterInstance<IOfflineCacheSyncDialogShower>(new ArchivePathAnswer(archivePath));
            var offlineCacheSyncModel = _app.Get<IOfflineCacheSyncModel>();

            // the archive's folder is gone: the back-up fails
            _app.RunToEnd(end => offlineCacheSyncModel.BeginCacheSync(true, end));
            Assert.Equal(SyncResults.FinishedWithError, offlineCacheSyncModel.LastSyncResult);

            Directory.CreateDirectory(Path.GetDirectoryName(archivePath));
            // Once the backups folder exists, the same back-up succeeds; true asks for a back-up,
            // and false, further down, for a restore.
            _app.RunToEnd(end => offlineCacheSyncModel.BeginCacheSync(true, end));
            Assert.Equal(SyncResults.FinishedWithSuccess, offlineCacheSyncModel.LastSyncResult);
            // Deleting the whole cache root leaves the archive as the only source of the fan deck
            // checked next.
            Directory.Delete(_app.Get<ISyncDownloadInfoUtility>().SyncCacheRootPath, true);

            _app.RunToEnd(end => offlineCacheSyncModel.BeginCacheSync(false, end));
            Assert.Equal(SyncResults.FinishedWithSuccess, offlineCacheSyncModel.LastSyncResult);
            var restoredFandeck = _app.Get<IFileLocalCacheModel>().LoadLocalCachedFiles().Single(f => f.ObjectId == "FD-100");
            // The restored fan deck must read back to exactly the bytes the service delivered.
            Assert.Equal(DeviceAndServiceRig.FandeckData, _app.Get<ISyncFileDataCompressor>().ReadBytesFromFile(restoredFandeck));
        }

        [Fact]
        public void ArchiveHoldsTheArchivedFileTypesOfTheCacheAndRestoresThem()
        {
            // Three file types are seeded, but only the fan deck and the welcome screen are
            // expected back, so the processor leaves the firmware out of the archive.
            _rig.WriteCacheEntry(FileTypes.Fandeck, "FD-100", "1.20", DeviceAndServiceRig.FandeckData);
            _rig.WriteCacheEntry(FileTypes.WelcomeScreen, "WS-1", "1.00", new byte[] { 5, 6 });
            _rig.WriteCacheEntry(FileTypes.Firmware, "FW-2", "2.00", new byte[] { 1, 2, 3, 4 });
            var cacheRootPath = _app.Get<ISyncDownloadInfoUtility>().SyncCacheRootPath;
            var archivePath = Path.Combine(_rig.Folder, "cache.zip");
            var compressor = _app.Get<IFolderCompressor>();
            var processor = _app.Get<IOfflineCacheFolderArchiveProcessor>();
            // The compressor's success flag is ignored here; the restore below shows what the
            // archive held.
            _app.RunToEnd(end => compressor.BeginCompress(cacheRootPath, archivePath, processor, wasSuccess => end()));
            Directory.Delete(cacheRootPath, true);

            // Decompressing into the cache root's parent folder is expected to recreate the cache
            // that was deleted.
            Assert.True(Decompress(archivePath, Path.GetDirectoryName(cacheRootPath)));

            var restoredFiles = _app.Get<IFileLocalCacheModel>().LoadLocalCachedFiles();
            // The ids are sorted so the check does not depend on the order in which files are
            // loaded.
            Assert.Equal(new[] { "FD-100", "WS-1" }, restoredFiles.Select(f => f.ObjectId).OrderBy(id => id));
            Assert.Equal(DeviceAndServiceRig.FandeckData, _app.Get<ISyncFileDataCompressor>().ReadBytesFromFile(restoredFiles.First(f => f.ObjectId == "FD-100")));
        }

        [Fact]
        public void CorruptArchiveIsNotRestored()
        {
            var archivePath = Path.Combine(_rig.Folder, "cache.zip");
            File.WriteAllText(archivePath, "not a zip archive");

            // A text file named .zip must make decompression report failure through its callback.
            Assert.False(Decompress(archivePath, TestApp.AppFolder));
        }

        [Fact]
        public void BackUpDownloadsOnlyArchivedFileTypesNewerOnlineThanInTheCache()
        {
            _rig.StartService();
            _rig.WriteCacheEntry(FileTypes.Fandeck, "FD-100", "1.20", DeviceAndServiceRig.FandeckData);
            _rig.WriteCacheEntry(FileTypes.Firmware, "FW-2", "1.00", new byte[] { 1 });
            _rig.Connect();

            // With the catalogue the rig starts with, neither cached file is scheduled for
            // download. Once the catalogue is rewritten at 1.30, newer than the cached 1.20, the
            // fan deck is scheduled.
            Assert.Equal(FileSyncActions.NoAction, GetNextCacheDownloadAction("FD-100"));
            Assert.Equal(FileSyncActions.NoAction, GetNextCacheDownloadAction("FW-2"));

            _rig.WriteCatalogue("1.30");
            Assert.Equal(FileSyncActions.SyncFromOnlineToLocalCache, GetNextCacheDownloadAction("FD-100"));
        }

        [Fact]
        public void WorkingOfflineRunsTheStayOfflineActionWhenNoPromptMayBeShown()
        {
            var offlineModeModel = _app.Get<IOfflineModeModel>();
            var appOptions = _app.Get<ISyncAppOptionsModel>();
            var actionsRun = "";
            // The check records which of its two callbacks runs. The false argument forbids
            // showing a prompt, so while offline the stay action has to run without asking.
            Action check = () => offlineModeModel.CheckOfflineModeForFeature(OfflineModeFeatures.BackUpFileCache, false, () => actionsRun += "continue ", () => actionsRun += "stay ");

            _app.Run(check);
            _app.Run(() => appOptions.IsWorkingOffline = true);
            _app.Run(check);

            // The first check runs online and continues; after switching to offline, the second
            // one stays.
            Assert.Equal("continue stay ", actionsRun);
        }

        private FileSyncActions GetNextCacheDownloadAction(string fileId)
        {
            var fileInfoSyncModel = _app.Get<IFileInfoSyncModel>();
            // A full file info sync first fills in the file infos, which the merger then marks
            // with their next cache download action.
            _app.RunToEnd(end => fileInfoSyncModel.BeginSync(FileInfoSyncTypes.FullFileInfoSync, end));
            var merger = _app.Get<IOfflineCacheFileInfoMerger>();
            _app.Run(() => merger.UpdateNextSyncActionForCacheDownload(DeviceAndServiceRig.DeviceId));
            // Single fails the test if the file is absent, or listed more than once, for the
            // device.
            return _app.Get<IFileInfoModel>().GetSyncAvailableFiles(DeviceAndServiceRig.DeviceId).Single(f => f.ObjectId == fileId).NextSyncAction;
        }

        private bool Decompress(string archivePath, string folderPath)
        {
            var wasSuccess = false;
            var compressor = _app.Get<IFolderCompressor>();
            // The result is kept in a local, since BeginDecompress reports it only through the
            // callback.
            _app.RunToEnd(end => compressor.BeginDecompress(archivePath, folderPath, result =>
            {
                wasSuccess = result;
                end();
            }));
            return wasSuccess;
        }

        /// <summary>
        /// The user's answer to the archive path dialog, which cannot be shown here.
        /// </summary>
        private sealed class ArchivePathAnswer : IOfflineCacheSyncDialogShower
        {
            private readonly string _archivePath;

            public ArchivePathAnswer(string archivePath)
            {
                _archivePath = archivePath;
            }

            public string GetSaveCacheArchiveFilePath()
            {
                return _archivePath;
            }

            /// <summary>
            /// Open returns the same path as save, so a restore reads the archive that the back-up
            /// wrote.
            /// </summary>
            public string GetOpenCacheArchiveFilePath()
            {
                return _archivePath;
            }
        }
    }
}
