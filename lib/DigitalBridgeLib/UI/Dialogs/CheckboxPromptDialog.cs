using WelroLio.Core.Config;

namespace WelroLio.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for CheckboxPromptDialog.xaml
    /// </summary>
    [ImplementsInjectionInterface(typeof(ICheckboxPromptView))]
    public partial class CheckboxPromptDialog : BaseHiddenOnCloseDialog, ICheckboxPromptView
    {
        public CheckboxPromptDialog()
        {
            InitializeComponent();
            ViewInjector.InjectViewModelReference<ICheckboxPromptView>(this);
        }
    }
}
