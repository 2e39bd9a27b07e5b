/*
 * Checks measurement export end to end: each test connects simulated measurements through the rig
 * and exports them for the rig's device to a CXF file. It then parses that file back with the
 * validating importer and checks the colors it reads. Audio tags are expected in an out_files
 * folder beside the export file, and bridged measurements under their bridge color name. Problems
 * are expected in the sync error collector rather than as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Properties;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Data;
using WelroLio.Core.ImportExport;
using WelroLio.Core.UI;
using XRite.DeviceServices;
using Xunit;

namespace WelroLio.Capsure.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly TestApp _app = new TestApp();
        private readonly DeviceAndServiceRig _rig;
        private readonly string _exportFilePath;

        public ExportTests()
        {
            _rig = new DeviceAndServiceRig(_app);
            // The export file sits in the rig folder, so the out_files audio folder, and the plain
            // file one test puts at that path, land in that same folder.
            _exportFilePath = Path.Combine(_rig.Folder, "out.cxf");
        }

        public void Dispose()
        {
            _rig.Dispose();
            // The rig is released before the app it was built from.
            _app.Dispose();
        }

        [Fact]
        public void ExportWritesTheDeviceMeasurementsAndTheirAudioTags()
        {
            _rig.Connect(new SimulatedMeasurement { Name = "Wall", Lab = "50.5 10.25 -20", Spectral = "0.1 0.2 0.3", AudioFile = "wall.wav" },
                         new SimulatedMeasurement { Name = "Door", Lab = "30 0 5" });

            var colors = Export();

            Assert.Equal(new[] { "Wall", "Door" }, colors.Select(c => c.Name));
            AssertLab(colors[0], 50.5, 10.25, -20);
            AssertLab(colors[1], 30, 0, 5);
            var spectrum = colors[0].ColorValues.OfType<SpectralColorValue>().Single();
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, spectrum.Values);
            Assert.Equal(400, spectrum.StartWavelength);
            // The audio path is stored relative to the export file, and the first tagged color's
            // file is named A1.wav, not after the source file wall.wav.
            Assert.Equal("out_files/A1.wav", colors[0].MeasurementAudioLocalRelativeUriPath);
            Assert.Equal("wall.wav", File.ReadAllText(Path.Combine(_rig.Folder, "out_files", "A1.wav")));
            Assert.Null(colors[1].MeasurementAudioLocalRelativeUriPath);
            Assert.False(_app.Get<ISyncErrorCollector>().HasErrorsOrWarnings);
        }

        [Fact]
        public void AudioTagThatCannotBeWrittenIsCollectedAndTheExportEnds()
        {
            _rig.Connect(new SimulatedMeasurement { Name = "Wall", Lab = "50 10 -20", AudioFile = "wall.wav" });
            // A plain file named out_files takes the place where the audio folder would be
            // created, so writing the audio tag fails. The Wall color is still expected in the
            // export, and exactly one generic export error is collected.
            File.WriteAllText(Path.Combine(_rig.Folder, "out_files"), "");

            Assert.Equal("Wall", Export().Single().Name);
            Assert.Equal(Resources.SyncErrorCollector_ErrorExportingMeasurements, _app.Get<ISyncErrorCollector>().Errors.Single());
        }

        [Fact]
        public void MeasurementsThatCannotBeBridgedAreLeftOutWithAWarning()
        {
            // Ghost carries bridge data, but no service is started and no full sync runs, so it is
            // expected to be left out while Wall is exported.
            _rig.Connect(new SimulatedMeasurement { Name = "Wall", Lab = "50 10 -20" },
                         new SimulatedMeasurement { Name = "Ghost", Lab = "60 0 0", BridgeColorName = "Sky Blue", BridgeDeviceFileId = "FD100" });

            var colors = Export();

            Assert.Equal("Wall", colors.Single().Name);
            // The warning is formatted with 2 and 1, matching the two connected measurements and
            // the one left out.
            Assert.Equal(string.Format(Resources.SyncErrorCollector_ErrorExportingMeasurements_XX, 2, 1), _app.Get<ISyncErrorCollector>().Warnings.Single());
        }

        [Fact]
        public void BridgedMeasurementsAreExportedWithoutTheirSpectralValues()
        {
            _rig.StartService();
            _rig.Connect(new SimulatedMeasurement { Name = "M1", Lab = "69 -4 -29", Spectral = "0.3 0.4", BridgeColorName = "Sky Blue", BridgeDeviceFileId = "FD100" },
                         new SimulatedMeasurement { Name = "Wall", Lab = "50 10 -20", Spectral = "0.1 0.2" });
            // The full sync against the started service is what lets M1 be bridged: it comes out
            // as Sky Blue with its Lab values but no spectrum, while the unbridged Wall keeps
            // both.
            _rig.FullSync();

            var colors = Export();

            Assert.Equal(new[] { "Sky Blue", "Wall" }, colors.Select(c => c.Name));
            AssertLab(colors[0], 69, -4, -29);
            Assert.Empty(colors[0].ColorValues.OfType<SpectralColorValue>());
            Assert.Equal(new[] { 0.1, 0.2 }, colors[1].ColorValues.OfType<SpectralColorValue>().Single().Values);
        }

        [Fact]
        public void FanDeckOfABridgedMeasurementIsDownloadedAgainWhenMissingFromTheCache()
        {
            _rig.StartService();
            _rig.Connect(new SimulatedMeasurement { Name = "M1", Lab = "69 -4 -29", BridgeColorName = "Sky Blue", BridgeDeviceFileId = "FD100" });
            _rig.FullSync();
            var cachedFanDeck = Path.Combine(_app.Get<ISyncDownloadInfoUtility>().SyncCacheRootPath, "Fandecks", "FD-100.data");
            // Deleting only the cached fan deck file makes the second full sync find it missing
            // and download it again.
            File.Delete(cachedFanDeck);

            _rig.FullSync();

            Assert.True(File.Exists(cachedFanDeck));
        }

        private IColorList Export()
        {
            var model = _app.Get<ISyncExportMeasurementsModel>();
            // RunToEnd supplies the completion callback that BeginExport is given, and the file is
            // read after RunToEnd returns.
            _app.RunToEnd(end => model.BeginExport(DeviceAndServiceRig.DeviceId, _exportFilePath, end));
            var importer = _app.Get<IValidatingFileImporter>();
            return importer.ReadFromStringAndValidate(File.ReadAllText(_exportFilePath), PaletteTypes.Measurement).Single().Colors;
        }

        private static void AssertLab(Color color, double l, double a, double b)
        {
            var lab = color.ColorValues.OfType<LabColorValue>().Single();
            // Comparing all three components as one array makes a mismatch report the whole L, a,
            // b triple.
            Assert.Equal(new[] { l, a, b }, new[] { lab.L, lab.A, lab.B });
        }
    }
}
