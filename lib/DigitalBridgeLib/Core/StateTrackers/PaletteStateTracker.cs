using System.Collections.Generic;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;

namespace WelroLio.Core.StateTrackers
{
    [InjectedSingleton]
    public class PaletteStateTracker : IPaletteStateTracker
    {
        private readonly object _lockObject = new object();
        private readonly Dictionary<string, Palette> _systemPalettes = new Dictionary<string, Palette>();

        public Palette FindSystemPaletteById(string paletteId)
        {
            if (paletteId == null)
            {
                return null;
            }

            lock (_lockObject)
            {
                Palette palette;
                return _systemPalettes.TryGetValue(paletteId, out palette) ? palette : null;
            }
        }

        /// <summary>
        /// Adds the palette, replacing one loaded before under the same id.
        /// </summary>
        public void AddSystemPalette(Palette palette)
        {
            if (palette.ObjectId == null)
            {
                return;
            }

            lock (_lockObject)
            {
                _systemPalettes[palette.ObjectId] = palette;
            }
        }
    }
}
