/*
 * Declares top-most dialogs that return the user's answer: a nullable yes/no, a bool for a
 * message, a save result, and chosen paths for open.
 */
using WelroLio.Core.UI;
using System.Windows;

namespace WelroLio.Capsure.UI
{
	public interface ITimedSyncDialogShower
	{
		bool? ShowTopMostYesNoDialog(string caption, string text, MessageBoxImage icon);
		bool ShowTopMostMessageDialog(string caption, string text, MessageBoxImage icon);
		/// <summary>
		/// The filter index is optional here but must be passed to the open dialog.
		/// </summary>
		FileSaveDialogResult ShowTopMostFileSaveDialog(string dialogTitle, string fileFilter, string defaultFileName, int defaultFilterIndex = 0);
		string[] ShowTopMostFileOpenDialog(string dialogTitle, string fileFilter, bool allowMultiSelect, int defaultFilterIndex);
	}
}
