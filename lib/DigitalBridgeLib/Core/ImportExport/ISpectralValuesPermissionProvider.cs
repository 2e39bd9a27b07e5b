using WelroLio.Core.Config;

namespace WelroLio.Core.ImportExport
{
    /// <summary>
    /// Says whether the program may export the spectral values of measured colors that are matched to fan deck colors.
    /// Loaded as a plug-in: the program supplies the one implementation.
    /// </summary>
    [AppLevelVerifiedPluginInterface(true)]
    public interface ISpectralValuesPermissionProvider
    {
        bool CanExportSpectralMeasurementMatches { get; }
    }
}
