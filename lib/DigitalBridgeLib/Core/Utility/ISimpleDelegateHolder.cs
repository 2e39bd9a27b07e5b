using System;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Keeps the delegate to call when an asynchronous piece of work, known by its key, ends.
    /// </summary>
    public interface ISimpleDelegateHolder
    {
        void PushDelegate(object key, Delegate del);

        bool HasDelegate(object key);

        T PopDelegate<T>(object key) where T : class;

        Action PopAction(object key);

        void PopAndBeginAction(object key);
    }
}
