using System.Windows;
using Microsoft.Win32;
using WelroLio.Core.Config;

namespace WelroLio.Core.UI
{
    [InjectedSingleton]
    public class DialogShower : IDialogShower
    {
        /// <summary>
        /// Shows a message box with an OK button.
        /// </summary>
        /// <returns>True if the user pressed OK.</returns>
        public bool ShowMessageDialog(string caption, string text, MessageBoxImage icon)
        {
            return MessageBox.Show(text, caption, MessageBoxButton.OK, icon) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Shows a message box with Yes and No buttons.
        /// </summary>
        /// <returns>True for Yes, false for No, null if the box was dismissed otherwise.</returns>
        public bool? ShowYesNoDialog(string caption, string text, MessageBoxImage icon)
        {
            switch (MessageBox.Show(text, caption, MessageBoxButton.YesNo, icon))
            {
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        /// <param name="defaultFilterIndex">Zero-based index of the file type preselected in fileFilter.</param>
        public string[] ShowFileOpenDialog(string dialogTitle, string fileFilter, bool allowMultiSelect, int defaultFilterIndex = 0)
        {
            var dialog = new OpenFileDialog
                             {
                                 Title = dialogTitle,
                                 Filter = fileFilter,
                                 FilterIndex = defaultFilterIndex + 1,
                                 Multiselect = allowMultiSelect
                             };
            return dialog.ShowDialog() == true ? dialog.FileNames : null;
        }

        /// <param name="defaultFilterIndex">Zero-based index of the file type preselected in fileFilter.</param>
        public FileSaveDialogResult ShowFileSaveDialog(string dialogTitle, string fileFilter, string defaultFileName, int defaultFilterIndex = 0)
        {
            var dialog = new SaveFileDialog
                             {
                                 Title = dialogTitle,
                                 Filter = fileFilter,
                                 FilterIndex = defaultFilterIndex + 1,
                                 FileName = defaultFileName
                             };
            return new FileSaveDialogResult(dialog.ShowDialog() == true ? dialog.FileName : null);
        }
    }
}
