using WelroLio.Core.Config;

namespace WelroLio.Core.ImportExport
{
    [InjectedSingleton]
    public class PaletteExportSettingsFactory : IPaletteExportSettingsFactory
    {
        /// <summary>
        /// Settings for exporting device measurements: spectral values of fan deck matches only when permitted.
        /// </summary>
        public PaletteExportSettings CreateExportMeasurements(bool canExportSpectralMeasurementMatches)
        {
            return new PaletteExportSettings
                   {
                       IncludeSpectralValuesOfBridgedColors = canExportSpectralMeasurementMatches
                   };
        }
    }
}
