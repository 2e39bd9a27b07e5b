using System;
using System.Windows.Threading;

namespace WelroLio.Core.UI
{
    /// <summary>
    /// Runs work on the app's UI dispatcher.
    /// </summary>
    public interface IDispatcherWrapper
    {
        Dispatcher Dispatcher { get; }

        void SafeDispatch(Action action);

        void SafeDispatch(Action action, bool isAsync);

        T SafeDispatch<T>(Func<T> func);
    }
}
