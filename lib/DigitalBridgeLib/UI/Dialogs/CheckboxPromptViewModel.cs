using System.Windows.Input;
using WelroLio.Core.UI;
using WelroLio.UI.Command;

namespace WelroLio.UI.Dialogs
{
    /// <summary>
    /// View model of one checkbox prompt; each prompt view gets its own instance.
    /// </summary>
    public class CheckboxPromptViewModel : ViewModelDispatcherBase<ICheckboxPromptView>, ICheckboxPromptViewModel
    {
        private string _title;
        private string _promptText;
        private string _checkboxText;
        private bool _isCheckboxChecked;
        private bool _isCheckboxVisible = true;
        private string _continueButtonText;
        private string _cancelButtonText;
        private ICommand _continueCommand;
        private ICommand _cancelCommand;

        public CheckboxPromptViewModel(IDispatcherWrapper dispatcherWrapper) : base(dispatcherWrapper)
        {
        }

        #region Bound properties

        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }

        public string PromptText
        {
            get { return _promptText; }
            set { _promptText = value; NotifyPropertyChanged("PromptText"); }
        }

        public string CheckboxText
        {
            get { return _checkboxText; }
            set { _checkboxText = value; NotifyPropertyChanged("CheckboxText"); }
        }

        public bool IsCheckboxChecked
        {
            get { return _isCheckboxChecked; }
            set { _isCheckboxChecked = value; NotifyPropertyChanged("IsCheckboxChecked"); }
        }

        public bool IsCheckboxVisible
        {
            get { return _isCheckboxVisible; }
            set { _isCheckboxVisible = value; NotifyPropertyChanged("IsCheckboxVisible"); }
        }

        public string ContinueButtonText
        {
            get { return _continueButtonText; }
            set { _continueButtonText = value; NotifyPropertyChanged("ContinueButtonText"); }
        }

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set { _cancelButtonText = value; NotifyPropertyChanged("CancelButtonText"); }
        }

        #endregion

        #region Answer

        public bool? WasContinueSelected { get; private set; }

        public void ResetWasContinueSelected()
        {
            WasContinueSelected = null;
        }

        public ICommand ContinueCommand
        {
            get { return _continueCommand ?? (_continueCommand = new RelayCommand(() => Answer(true))); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Answer(false))); }
        }

        /// <summary>
        /// Records the user's choice, then hides the view, whose Hidden event tells the prompt's owner.
        /// </summary>
        private void Answer(bool wasContinueSelected)
        {
            WasContinueSelected = wasContinueSelected;
            View.Hide();
        }

        #endregion
    }
}
