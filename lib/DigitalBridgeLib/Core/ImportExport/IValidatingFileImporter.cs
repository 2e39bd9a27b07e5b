using System.Collections.Generic;
using WelroLio.Core.ColorObjects;

namespace WelroLio.Core.ImportExport
{
    public interface IValidatingFileImporter
    {
        /// <summary>
        /// Reads the palettes in a palette file's content; throws <see cref="System.IO.InvalidDataException"/>
        /// when the content is not a valid palette file.
        /// </summary>
        IEnumerable<Palette> ReadFromStringAndValidate(string fileContent, PaletteTypes paletteType);
    }
}
