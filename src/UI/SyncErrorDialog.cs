/*
 * Dialog registered as the ISyncErrorView implementation; its constructor loads the XAML content
 * first, then asks ViewInjector to inject the view model reference.
 */
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using WelroLio.UI.Dialogs;

namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Interaction logic for SyncErrorDialog.xaml
    /// </summary>
    [ImplementsInjectionInterface(typeof(ISyncErrorView))]
    public partial class SyncErrorDialog : BaseHiddenOnCloseDialog, ISyncErrorView
    {
        public SyncErrorDialog()
        {
            InitializeComponent();
            ViewInjector.InjectViewModelReference<ISyncErrorView>(this);
        }
    }
}
