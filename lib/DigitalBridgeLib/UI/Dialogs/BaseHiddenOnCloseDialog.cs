using System;
using System.ComponentModel;
using System.Windows;
using WelroLio.Core.Utility;

namespace WelroLio.UI.Dialogs
{
    /// <summary>
    /// Base of the dialogs that are hidden instead of closed, so that one instance (and its view model) lives for the whole run.
    /// </summary>
    public class BaseHiddenOnCloseDialog : Window, IHidableWindow
    {
        public event Action Hidden;

        public BaseHiddenOnCloseDialog()
        {
            IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Keep the window for the next showing
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// Click handler for the dialog's closing buttons.
        /// </summary>
        protected void HideWindow(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool) e.NewValue)
            {
                DelegateHelper.BeginInvoke(Hidden);
            }
        }
    }
}
