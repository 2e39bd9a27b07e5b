namespace WelroLio.Core.ImportExport
{
    /// <summary>
    /// The program's permission: spectral values of fan deck matches stay out of exports, only the
    /// device's own unmatched measurements keep theirs.
    /// </summary>
    public class SpectralValuesPermissionProvider : ISpectralValuesPermissionProvider
    {
        public bool CanExportSpectralMeasurementMatches
        {
            get { return false; }
        }
    }
}
