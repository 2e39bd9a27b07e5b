using System;

namespace WelroLio.Core.Utility
{
    public interface IDelegateHelperWrapper
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);

        void BeginInvoke<T>(Action<T> action, T arg);

        void BeginInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2);
    }
}
