using System.Windows;

namespace WelroLio.Core.UI
{
    /// <summary>
    /// Message boxes and file dialogs for code that has no view of its own.
    /// </summary>
    public interface IDialogShower
    {
        bool ShowMessageDialog(string caption, string text, MessageBoxImage icon);
        bool? ShowYesNoDialog(string caption, string text, MessageBoxImage icon);

        /// <returns>The chosen file(s), or null if the user cancelled.</returns>
        string[] ShowFileOpenDialog(string dialogTitle, string fileFilter, bool allowMultiSelect, int defaultFilterIndex = 0);

        FileSaveDialogResult ShowFileSaveDialog(string dialogTitle, string fileFilter, string defaultFileName, int defaultFilterIndex = 0);
    }
}
