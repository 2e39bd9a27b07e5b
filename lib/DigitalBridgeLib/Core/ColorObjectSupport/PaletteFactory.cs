using System;
using System.Collections.Generic;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;

namespace WelroLio.Core.ColorObjectSupport
{
    [InjectedSingleton]
    public class PaletteFactory : IPaletteFactory
    {
        /// <summary>
        /// Creates a palette with a new id holding the given colors.
        /// </summary>
        public Palette Create(string name, PaletteTypes paletteType, IEnumerable<Color> colors)
        {
            return new Palette(paletteType, new ColorList(colors))
                   {
                       ObjectId = Guid.NewGuid().ToString(),
                       Name = name
                   };
        }
    }
}
