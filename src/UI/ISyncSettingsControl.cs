using WelroLio.Core.UI;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Adds no members; gives the sync settings control its own type.
    /// </summary>
    public interface ISyncSettingsControl : IFrameworkElement
    {
    }
}
