using System;
using System.Collections.Generic;

namespace WelroLio.Core.Utility
{
    public class DelegateHolder<TKey, TData> : IDelegateHolder<TKey, TData>
    {
        private readonly object _lockObject = new object();
        private readonly Dictionary<TKey, KeyValuePair<Delegate, TData>> _delegates = new Dictionary<TKey, KeyValuePair<Delegate, TData>>();

        public void PushDelegate(TKey key, Delegate del)
        {
            PushDelegate(key, del, default(TData));
        }

        public void PushDelegate(TKey key, Delegate del, TData data)
        {
            lock (_lockObject)
            {
                _delegates[key] = new KeyValuePair<Delegate, TData>(del, data);
            }
        }

        public Delegate PopDelegate(TKey key)
        {
            Delegate del;
            TData data;
            PopDelegate(key, out del, out data);
            return del;
        }

        public void PopDelegate<T>(TKey key, out T del, out TData data) where T : class
        {
            lock (_lockObject)
            {
                KeyValuePair<Delegate, TData> entry;
                if (_delegates.TryGetValue(key, out entry))
                    _delegates.Remove(key);

                del = entry.Key as T;
                data = entry.Value;
            }
        }
    }
}
