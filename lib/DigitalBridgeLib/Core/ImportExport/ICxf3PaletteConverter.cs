using WelroLio.Core.ColorObjects;

namespace WelroLio.Core.ImportExport
{
    /// <summary>
    /// Writes and reads palettes as CxF3 (http://colorexchangeformat.com/CxF3-core) XML.
    /// </summary>
    public interface ICxf3PaletteConverter
    {
        void WritePaletteToFile(Palette palette, string filePath, PaletteExportSettings exportSettings);

        Palette ReadPaletteFromString(string cxfContent, PaletteTypes paletteType);
    }
}
