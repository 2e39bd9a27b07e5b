using System;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Keeps the delegate, and the data that goes with it, to call when a request known by its key ends.
    /// </summary>
    public interface IDelegateHolder<TKey, TData>
    {
        void PushDelegate(TKey key, Delegate del);

        void PushDelegate(TKey key, Delegate del, TData data);

        Delegate PopDelegate(TKey key);

        void PopDelegate<T>(TKey key, out T del, out TData data) where T : class;
    }
}
