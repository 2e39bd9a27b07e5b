/*
 * Tells whether errors or warnings are waiting to be shown, and shows the error view.
 */
namespace WelroLio.Capsure.UI
{
    public interface ISyncErrorViewShower
    {
        bool HasErrorsOrWarningsToShow { get; }
        void ShowErrorView();
    }
}
