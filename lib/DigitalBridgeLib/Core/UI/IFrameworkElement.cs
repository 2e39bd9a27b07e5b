namespace WelroLio.Core.UI
{
    /// <summary>
    /// The part of a view that its view model is joined through.
    /// </summary>
    public interface IFrameworkElement
    {
        object DataContext { get; set; }
    }
}
