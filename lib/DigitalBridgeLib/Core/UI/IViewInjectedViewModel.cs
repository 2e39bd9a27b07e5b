namespace WelroLio.Core.UI
{
    /// <summary>
    /// A view model that is handed the view it serves when that view is created.
    /// </summary>
    public interface IViewInjectedViewModel<TView>
    {
        TView View { get; set; }
    }
}
