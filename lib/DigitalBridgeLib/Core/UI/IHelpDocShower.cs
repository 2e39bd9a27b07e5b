namespace WelroLio.Core.UI
{
    public interface IHelpDocShower
    {
        /// <summary>
        /// Opens the app's help document.
        /// </summary>
        void ShowHelp();
    }
}
