using System.Collections.Generic;
using System.IO;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;

namespace WelroLio.Core.ImportExport
{
    [InjectedSingleton]
    public class ValidatingFileImporter : IValidatingFileImporter
    {
        private readonly ICxf3PaletteConverter _cxf3PaletteConverter;

        public ValidatingFileImporter(ICxf3PaletteConverter cxf3PaletteConverter)
        {
            _cxf3PaletteConverter = cxf3PaletteConverter;
        }

        public IEnumerable<Palette> ReadFromStringAndValidate(string fileContent, PaletteTypes paletteType)
        {
            if (string.IsNullOrEmpty(fileContent))
            {
                throw new InvalidDataException("The palette file is empty.");
            }

            var palette = _cxf3PaletteConverter.ReadPaletteFromString(fileContent, paletteType);

            if (palette.Colors.Count == 0)
            {
                throw new InvalidDataException(string.Format("Palette [{0}] holds no colors.", palette.Name));
            }

            foreach (var color in palette.Colors)
            {
                if (string.IsNullOrEmpty(color.Name) || !color.HasColorValues)
                {
                    throw new InvalidDataException(string.Format("Palette [{0}] holds a color [{1}] without name or values.", palette.Name, color.ObjectId));
                }
            }

            return new[] { palette };
        }
    }
}
