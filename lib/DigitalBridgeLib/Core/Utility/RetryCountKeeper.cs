using System;
using System.Collections.Generic;
using System.Threading;

namespace WelroLio.Core.Utility
{
    public class RetryCountKeeper<TKey> : IRetryCountKeeper<TKey>
    {
        private readonly object _lockObject = new object();
        private readonly Dictionary<TKey, int> _failureCounts = new Dictionary<TKey, int>();
        private readonly HashSet<Timer> _retryTimers = new HashSet<Timer>();

        public int MaxRetries { get; set; }

        public int RetryDelayMs { get; set; }

        public void RecordSuccess(TKey key)
        {
            lock (_lockObject)
            {
                _failureCounts.Remove(key);
            }
        }

        public bool RecordFailure(TKey key, out int failureCount)
        {
            lock (_lockObject)
            {
                _failureCounts.TryGetValue(key, out failureCount);
                _failureCounts[key] = ++failureCount;
                return failureCount > MaxRetries;
            }
        }

        public void RetryOrFail(TKey key, Action retryAction, Action failAction)
        {
            int failureCount;
            lock (_lockObject)
            {
                _failureCounts.TryGetValue(key, out failureCount);
                if (failureCount > MaxRetries)
                    _failureCounts.Remove(key);
            }

            if (failureCount > MaxRetries)
            {
                DelegateHelper.BeginInvoke(failAction);
                return;
            }

            if (RetryDelayMs <= 0)
            {
                DelegateHelper.BeginInvoke(retryAction);
                return;
            }

            // The timers are kept until they fire, so that none is collected before.
            Timer timer = null;
            timer = new Timer(state =>
            {
                lock (_lockObject)
                {
                    _retryTimers.Remove(timer);
                }
                timer.Dispose();
                DelegateHelper.BeginInvoke(retryAction);
            }, null, Timeout.Infinite, Timeout.Infinite);
            lock (_lockObject)
            {
                _retryTimers.Add(timer);
            }
            timer.Change(RetryDelayMs, Timeout.Infinite);
        }
    }
}
