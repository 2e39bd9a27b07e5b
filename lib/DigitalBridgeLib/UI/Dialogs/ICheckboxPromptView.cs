namespace WelroLio.UI.Dialogs
{
    /// <summary>
    /// A prompt with a text, an optional check box, and continue and cancel buttons.
    /// </summary>
    public interface ICheckboxPromptView : IHidableWindow
    {
    }
}
