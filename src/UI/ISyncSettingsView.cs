using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Adds no members; gives the sync settings window its own type.
    /// </summary>
    public interface ISyncSettingsView : IHidableWindow
    {
    }
}
