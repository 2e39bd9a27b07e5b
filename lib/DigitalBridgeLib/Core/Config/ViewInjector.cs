using WelroLio.Core.UI;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Joins a newly created view to the view model that serves it.
    /// </summary>
    public static class ViewInjector
    {
        public static void InjectViewModelReference<TView>(TView view)
        {
            var viewModel = InjectionContainer.GetInstance<IViewInjectedViewModel<TView>>();
            viewModel.View = view;

            var frameworkElement = view as IFrameworkElement;
            if (frameworkElement != null)
                frameworkElement.DataContext = viewModel;
        }
    }
}
