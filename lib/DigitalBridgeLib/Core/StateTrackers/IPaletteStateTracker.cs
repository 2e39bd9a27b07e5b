using WelroLio.Core.ColorObjects;

namespace WelroLio.Core.StateTrackers
{
    /// <summary>
    /// Keeps the system palettes (fan decks) loaded so far.
    /// </summary>
    public interface IPaletteStateTracker
    {
        Palette FindSystemPaletteById(string paletteId);

        void AddSystemPalette(Palette palette);
    }
}
