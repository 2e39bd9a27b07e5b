using System.Collections.Generic;
using WelroLio.Core.ColorObjects;

namespace WelroLio.Core.ColorObjectSupport
{
    public interface IPaletteFactory
    {
        Palette Create(string name, PaletteTypes paletteType, IEnumerable<Color> colors);
    }
}
