using System;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Disposes once; subclasses release what they hold in <see cref="OnDispose"/>.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        protected bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;

            IsDisposed = true;
            OnDispose();
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose()
        {
        }
    }
}
