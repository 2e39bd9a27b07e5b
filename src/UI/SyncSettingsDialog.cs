/*
 * Sync settings dialog that hides on close; it builds its layout and then has its view model
 * reference injected under ISyncSettingsView.
 */
using WelroLio.Capsure.Core.Device;
using WelroLio.Capsure.Core.Network;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Core.WebService;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;
using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.UI
{
    [ImplementsInjectionInterface(typeof(ISyncSettingsView))]
    public partial class SyncSettingsDialog : BaseHiddenOnCloseDialog, ISyncSettingsView
    {
        public SyncSettingsDialog()
        {
            InitializeComponent();
            ViewInjector.InjectViewModelReference<ISyncSettingsView>(this);
        }
    }
}
