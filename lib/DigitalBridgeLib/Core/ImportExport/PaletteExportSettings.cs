namespace WelroLio.Core.ImportExport
{
    /// <summary>
    /// What a palette export writes besides names, Lab values and measurement media.
    /// </summary>
    public class PaletteExportSettings
    {
        /// <summary>
        /// Whether spectral values are written for colors bridged to a fan deck color
        /// (unbridged colors always keep theirs).
        /// </summary>
        public bool IncludeSpectralValuesOfBridgedColors { get; set; }
    }
}
