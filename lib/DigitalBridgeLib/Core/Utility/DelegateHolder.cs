using System;
using System.Collections.Generic;
using System.Threading;

namespace WelroLio.Core.Utility
{
    public class DelegateHolder<TKey, TData> : IDelegateHolder<TKey, TData>
    {
        /// <summary>
        /// How long a pop waits for its key: a request may end before its caller has pushed the delegate for it.
        /// </summary>
        private const int PushWaitTimeoutMs = 5000;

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
                Monitor.PulseAll(_lockObject);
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
                var waitUntil = DateTime.UtcNow.AddMilliseconds(PushWaitTimeoutMs);
                while (!_delegates.TryGetValue(key, out entry))
                {
                    var remaining = waitUntil - DateTime.UtcNow;
                    if (remaining <= TimeSpan.Zero)
                        break;

                    Monitor.Wait(_lockObject, remaining);
                }

                _delegates.Remove(key);

                del = entry.Key as T;
                data = entry.Value;
            }
        }
    }
}
