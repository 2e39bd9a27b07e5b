/*
 * Pins the sync rules that need no device or service: options persisting across a container reset,
 * how saving and reloading interact, file sort order, version comparison, the last-sync status
 * text and the error collector's grouping. Persistence is checked by calling
 * InjectionContainer.Reset, so the next Get builds new models that must read the saved state back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroLio.Capsure.Core.Config;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    public class RulesTests : IDisposable
    {
        private readonly TestApp _app = new TestApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        [Fact]
        public void OptionsAreSavedAndReadBackByANewStart()
        {
            var deviceOptions = _app.Get<IDeviceSyncOptionsModel>();
            var appOptions = _app.Get<ISyncAppOptionsModel>();
            var promptTime = new DateTime(2026, 3, 4, 5, 6, 7);
            _app.Run(() =>
            {
                deviceOptions.ShouldShowUpdateListBeforeSync = false;
                // Syncing all fan decks is switched off first; while it is on, the selection is
                // not kept on save, as SelectionIsNotKeptWhenAllFanDecksAreSynced shows.
                deviceOptions["dev1"].ShouldSyncAllFanDecks = false;
                deviceOptions["dev1"].FanDecksSelectedToSync.Add(new NamedIdentifiedObject { ObjectId = "fd7", Name = "Deck 7" });
                deviceOptions.Save();
                appOptions.IsWorkingOffline = true;
                appOptions.LastRegistrationPromptDateTime = promptTime;
                appOptions.Save();
            });

            // After the reset, values that were never set must come back as defaults: auto sync at
            // connection on, all fan decks for an untouched device such as dev2, and three web
            // service retries.
            _app.Run(InjectionContainer.Reset);
            deviceOptions = _app.Get<IDeviceSyncOptionsModel>();
            appOptions = _app.Get<ISyncAppOptionsModel>();

            Assert.False(deviceOptions.ShouldShowUpdateListBeforeSync);
            Assert.True(deviceOptions.ShouldAutoSyncAtDeviceConnection);
            Assert.False(deviceOptions["dev1"].ShouldSyncAllFanDecks);
            Assert.True(deviceOptions["dev1"].IsFanDeckSelectedToSync("fd7"));
            Assert.False(deviceOptions["dev1"].IsFanDeckSelectedToSync("fd8"));
            Assert.True(deviceOptions["dev2"].ShouldSyncAllFanDecks);
            Assert.True(appOptions.IsWorkingOffline);
            Assert.Equal(promptTime, appOptions.LastRegistrationPromptDateTime);
            Assert.Equal(3, appOptions.WSRequestMaxRetries);
        }

        [Fact]
        public void AReloadUndoesUnsavedChangesAndLaterDeviceWritesAreSaved()
        {
            var syncOptions = _app.Get<ISyncOptionsModel>();
            var syncTime = new DateTime(2026, 6, 7, 8, 9, 10);
            // Load discards the unsaved change to dev1, so the flag reads true again; the sync
            // time saved after the load must still reach storage, which the reset below checks.
            var isUndone = _app.Run(() =>
            {
                syncOptions.Save();
                syncOptions.GetDeviceOptions("dev1").ShouldSyncAllFanDecks = false;
                syncOptions.Load();
                syncOptions.SaveLastSuccessfulSyncDateTime("dev1", syncTime);
                return syncOptions.GetDeviceOptions("dev1").ShouldSyncAllFanDecks;
            });

            _app.Run(InjectionContainer.Reset);
            Assert.True(isUndone);
            Assert.Equal(syncTime, _app.Get<IDeviceSyncOptionsModel>()["dev1"].LastSuccessfulSyncDateTime);
        }

        [Fact]
        public void SelectionIsNotKeptWhenAllFanDecksAreSynced()
        {
            var deviceOptions = _app.Get<IDeviceSyncOptionsModel>();
            _app.Run(() =>
            {
                deviceOptions["dev1"].FanDecksSelectedToSync.Add(new NamedIdentifiedObject { ObjectId = "fd7", Name = "Deck 7" });
                deviceOptions.Save();
            });

            // Save drops the selection because dev1 still syncs all fan decks, which is the
            // default.
            Assert.Empty(deviceOptions["dev1"].FanDecksSelectedToSync);
        }

        [Fact]
        public void FilesAreSortedByActionGroupThenSyncGroupThenName()
        {
            var sorter = _app.Get<IFileInfoSorter>();
            var files = new List<FileInfoItem>
            {
                Item("b deck", FileTypes.Fandeck, FileSyncActionGroups.BeforeSettings),
                Item("settings", FileTypes.DeviceSettings, FileSyncActionGroups.BeforeSettings),
                Item("a deck", FileTypes.Fandeck, FileSyncActionGroups.BeforeSettings),
                Item("firmware", FileTypes.Firmware, FileSyncActionGroups.BeforeSettings),
                Item("rights", FileTypes.DeviceRights, FileSyncActionGroups.BeforeSettings),
                Item("late", FileTypes.Bootloader, FileSyncActionGroups.AfterSettings)
            };

            sorter.SortForSyncProcess(files);

            // Within BeforeSettings the expected order is firmware, then the fan decks ordered by
            // name, then device settings, then device rights; the AfterSettings bootloader comes
            // last.
            Assert.Equal(new[] { "firmware", "a deck", "b deck", "settings", "rights", "late" }, files.Select(f => f.Name));
        }

        [Theory]
        [InlineData("1.01", "1.02", true)]
        [InlineData("1.02", "1.01", false)]
        [InlineData("1.01", "1.01A", true)]
        [InlineData("1.01B", "1.01A", false)]
        [InlineData("1.01", "", false)]
        public void VersionsAreCompared(string version1, string version2, bool isNewer)
        {
            Assert.Equal(isNewer, _app.Get<IVersionComparer>().IsVersionNewer(version1, version2));
        }

        [Fact]
        public void NewestVersionIsPicked()
        {
            // The numeric part decides before any suffix, so 2.10 beats 2.09A.
            Assert.Equal("2.10", _app.Get<IVersionComparer>().GetNewestVersion("1.50", "2.10", "2.09A"));
        }

        [Fact]
        public void SyncStatusTellsWhenTheLastSyncWas()
        {
            var builder = _app.Get<ISyncStatusBuilder>();
            var now = new DateTime(2026, 5, 10, 15, 0, 0);

            // A last sync of DateTime.MinValue means the device has never synced.
            Assert.Equal(Resources.SyncStatusBuilder_NeverSynchedStatus, builder.BuildStatus(now, DateTime.MinValue));
            // With now at 15:00, one hour earlier is the same day, twenty hours earlier falls on
            // the previous day, and three days earlier gives a count of 3.
            Assert.Equal(string.Format(Resources.SyncStatusBuilder_Today, now.AddHours(-1).ToShortTimeString()), builder.BuildStatus(now, now.AddHours(-1)));
            Assert.Equal(string.Format(Resources.SyncStatusBuilder_Yesterday, now.AddHours(-20).ToShortTimeString()), builder.BuildStatus(now, now.AddHours(-20)));
            Assert.Equal(string.Format(Resources.SyncStatusBuilder_XDaysAgo, 3, now.AddDays(-3).ToShortTimeString()), builder.BuildStatus(now, now.AddDays(-3)));
            // Two days and one hour earlier still gives 2, so the count is not rounded up.
            Assert.Equal(string.Format(Resources.SyncStatusBuilder_XDaysAgo, 2, now.AddDays(-2).AddHours(-1).ToShortTimeString()), builder.BuildStatus(now, now.AddDays(-2).AddHours(-1)));
        }

        [Fact]
        public void ErrorCollectorKeepsErrorsAndWarningsOfOneJob()
        {
            var collector = _app.Get<ISyncErrorCollector>();
            // Clearing starts collection for one job type; a warning on its own does not count as
            // an error.
            collector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.ExportMeasurements);
            collector.AddExportMeasurementsWarning(5, 0);
            Assert.False(collector.HasErrors);
            Assert.Equal(string.Format(Resources.SyncErrorCollector_ErrorExportingMeasurements_XZero, 5), collector.Warnings.Single());

            collector.AddFileSizeDownloadError("deck.fd");
            Assert.Contains("deck.fd", collector.Errors.Single());

            // Switching to a new job type drops both the errors and the warnings collected so far.
            collector.ClearAndCollectErrorsFor(SyncErrorGroupTypes.FullSync);
            Assert.False(collector.HasErrorsOrWarnings);
            Assert.Equal(SyncErrorGroupTypes.FullSync, collector.ErrorGroupType);
        }

        /// <summary>
        /// Only the name, file type and action group are set; every other field keeps its default.
        /// </summary>
        private static FileInfoItem Item(string name, FileTypes fileType, FileSyncActionGroups actionGroup)
        {
            return new FileInfoItem { Name = name, FileType = fileType, NextSyncActionGroup = actionGroup };
        }
    }
}
