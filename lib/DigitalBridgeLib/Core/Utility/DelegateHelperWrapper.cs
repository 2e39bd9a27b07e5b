using System;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class DelegateHelperWrapper : IDelegateHelperWrapper
    {
        public void Invoke(Action action)
        {
            DelegateHelper.BeginInvoke(action);
        }

        public void BeginInvoke(Action action)
        {
            DelegateHelper.BeginInvoke(action);
        }

        public void BeginInvoke<T>(Action<T> action, T arg)
        {
            DelegateHelper.BeginInvoke(action, arg);
        }

        public void BeginInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            DelegateHelper.BeginInvoke(action, arg1, arg2);
        }
    }
}
