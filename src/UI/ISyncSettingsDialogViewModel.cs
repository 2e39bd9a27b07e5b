/*
 * Contract for a sync settings dialog view model exposing a read-only title.
 */
using WelroLio.Core.UI;

namespace WelroLio.Capsure.UI
{
    public interface ISyncSettingsDialogViewModel : IViewInjectedViewModel<ISyncSettingsView>
    {
        string Title { get; }
    }
}
