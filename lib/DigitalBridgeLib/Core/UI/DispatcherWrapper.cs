using System;
using System.Windows.Threading;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Core.UI
{
    /// <summary>
    /// Wraps the dispatcher of the thread that created the app's objects (the UI thread).
    /// </summary>
    [InjectedSingleton]
    public class DispatcherWrapper : IDispatcherWrapper
    {
        public DispatcherWrapper()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            DelegateHelper.UiDispatcher = Dispatcher;
        }

        public Dispatcher Dispatcher { get; private set; }

        public void SafeDispatch(Action action)
        {
            Dispatcher.SafeDispatch(action, false);
        }

        public void SafeDispatch(Action action, bool isAsync)
        {
            Dispatcher.SafeDispatch(action, isAsync);
        }

        public T SafeDispatch<T>(Func<T> func)
        {
            var result = default(T);
            Dispatcher.InvokeAndWait(() => result = func());
            return result;
        }
    }
}
