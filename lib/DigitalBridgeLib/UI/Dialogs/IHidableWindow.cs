using System;
using WelroLio.Core.UI;

namespace WelroLio.UI.Dialogs
{
    /// <summary>
    /// A window that is hidden, not closed, when the user dismisses it, so that it can be shown again.
    /// </summary>
    public interface IHidableWindow : IFrameworkElement
    {
        /// <summary>
        /// Raised each time the window becomes hidden.
        /// </summary>
        event Action Hidden;

        bool IsVisible { get; }

        void Show();
        bool Activate();
        void Hide();
    }
}
