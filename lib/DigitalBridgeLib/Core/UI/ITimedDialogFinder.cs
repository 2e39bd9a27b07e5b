namespace WelroLio.Core.UI
{
    public interface ITimedDialogFinder
    {
        /// <summary>
        /// Starts looking, for a limited time, for a top-level window with the given title that is about to be shown,
        /// and makes it the top-most window once found. Returns at once.
        /// </summary>
        void BeginFindWindowAndMakeItTopMost(string windowTitle);
    }
}
