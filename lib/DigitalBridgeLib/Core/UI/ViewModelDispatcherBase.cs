using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.StateTrackers;

namespace WelroLio.Core.UI
{
    /// <summary>
    /// A view model that is joined to its view when the view is created, and runs view work on the UI dispatcher.
    /// </summary>
    public abstract class ViewModelDispatcherBase<TView> : ViewModelBase, IViewInjectedViewModel<TView> where TView : class
    {
        protected readonly ILog Log;
        protected readonly bool IsLogDebugEnabled;

        private readonly IDispatcherWrapper _dispatcherWrapper;
        private TView _view;

        protected ViewModelDispatcherBase(IDispatcherWrapper dispatcherWrapper)
        {
            _dispatcherWrapper = dispatcherWrapper;
            Log = LogManager.GetLogger(GetType());
            IsLogDebugEnabled = Log.IsDebugEnabled;
        }

        public TView View
        {
            get { return _view; }
            set
            {
                var oldElement = _view as FrameworkElement;
                if (oldElement != null)
                    oldElement.Loaded -= OnViewLoaded;

                _view = value;

                var newElement = _view as FrameworkElement;
                if (newElement != null)
                    newElement.Loaded += OnViewLoaded;
            }
        }

        protected virtual void OnViewLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected void SafeDispatch(Action action)
        {
            _dispatcherWrapper.SafeDispatch(action);
        }

        /// <summary>
        /// Queues the action on the UI dispatcher when the view exists.
        /// </summary>
        protected void CheckAndBeginViewAction(TView view, Action action)
        {
            if (view == null)
                return;

            _dispatcherWrapper.SafeDispatch(action, true);
        }

        /// <summary>
        /// Has WPF check again whether the bound commands can execute (on the UI thread, where it must happen).
        /// </summary>
        protected void ForceCommandCanExecuteCheck()
        {
            _dispatcherWrapper.SafeDispatch(CommandManager.InvalidateRequerySuggested, true);
        }

        protected override void OnDispose()
        {
            View = null;
        }
    }
}
