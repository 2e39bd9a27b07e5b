/*
 * Finds or loads the system palette that matches a sync file info.
 */
using WelroLio.Core.ColorObjects;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncPaletteImporter
    {
        Palette FindOrLoadSystemPalette(FileInfoItem syncFileInfo);
    }
}
