namespace WelroLio.Core.Utility
{
    public interface IProcessUtility
    {
        /// <summary>
        /// Opens the address (or document) with the user's default program for it.
        /// </summary>
        void LaunchUrl(string url);

        /// <summary>
        /// Cancels the shown dialog (message box or file dialog) with the given window title, if there is one.
        /// </summary>
        void FindDialogAndCancelIt(string dialogTitle);
    }
}
