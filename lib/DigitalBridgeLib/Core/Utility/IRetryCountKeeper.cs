using System;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Counts the failures of a request, known by its key, and decides between another try and giving up.
    /// </summary>
    public interface IRetryCountKeeper<TKey>
    {
        int MaxRetries { get; set; }

        int RetryDelayMs { get; set; }

        void RecordSuccess(TKey key);

        /// <summary>
        /// Counts a failure; returns whether the tries are used up.
        /// </summary>
        bool RecordFailure(TKey key, out int failureCount);

        /// <summary>
        /// Calls <paramref name="retryAction"/> after the retry delay while tries remain, else <paramref name="failAction"/>
        /// (and forgets the count).
        /// </summary>
        void RetryOrFail(TKey key, Action retryAction, Action failAction);
    }
}
