using System;
using System.Collections.Generic;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class SimpleDelegateHolder : ISimpleDelegateHolder
    {
        private readonly object _lockObject = new object();
        private readonly Dictionary<object, Delegate> _delegates = new Dictionary<object, Delegate>();

        public void PushDelegate(object key, Delegate del)
        {
            lock (_lockObject)
            {
                _delegates[key] = del;
            }
        }

        public bool HasDelegate(object key)
        {
            lock (_lockObject)
            {
                return _delegates.ContainsKey(key);
            }
        }

        public T PopDelegate<T>(object key) where T : class
        {
            lock (_lockObject)
            {
                Delegate del;
                if (!_delegates.TryGetValue(key, out del))
                    return null;

                _delegates.Remove(key);
                return del as T;
            }
        }

        public Action PopAction(object key)
        {
            return PopDelegate<Action>(key);
        }

        public void PopAndBeginAction(object key)
        {
            DelegateHelper.BeginInvoke(PopAction(key));
        }
    }
}
