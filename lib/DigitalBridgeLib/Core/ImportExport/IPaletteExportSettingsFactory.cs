namespace WelroLio.Core.ImportExport
{
    public interface IPaletteExportSettingsFactory
    {
        PaletteExportSettings CreateExportMeasurements(bool canExportSpectralMeasurementMatches);
    }
}
