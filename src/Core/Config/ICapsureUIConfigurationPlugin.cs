using System;
using WelroLio.Core.Config;


namespace WelroLio.Capsure.Core.Config
{
    /// <summary>
    /// Provides run-time configuration of the app's UI features, such as whether to show the Help menu item.
    /// </summary>
    [AppLevelVerifiedPluginInterface(true)]
    public interface ICapsureUIConfigurationPlugin
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="ICapsureUIConfigurationPlugin"/> is showing the Help menu item.
        /// </summary>
        /// <value><c>true</c> if showing the Help menu item; otherwise, <c>false</c>.</value>
        Boolean IsHelpAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether to use different wording to reflect the behavior when
        /// discarding new Sync options (revert/cancel) and committing them (apply/ok).
        /// </summary>
        /// <value><c>true</c> if the wording should be "Revert" and "Apply"; false for "Cancel" and "OK".</value>
        bool UseApplyRevertSettingsWording { get; }
    }
}
