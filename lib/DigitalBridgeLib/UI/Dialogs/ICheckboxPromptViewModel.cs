using WelroLio.Core.UI;

namespace WelroLio.UI.Dialogs
{
    public interface ICheckboxPromptViewModel : IViewInjectedViewModel<ICheckboxPromptView>
    {
        string Title { get; set; }
        string PromptText { get; set; }
        string CheckboxText { get; set; }
        bool IsCheckboxChecked { get; set; }
        bool IsCheckboxVisible { get; set; }
        string ContinueButtonText { get; set; }
        string CancelButtonText { get; set; }

        /// <summary>
        /// True if the user chose continue, false if cancel, null if the prompt was closed otherwise (or not answered yet).
        /// </summary>
        bool? WasContinueSelected { get; }

        void ResetWasContinueSelected();
    }
}
