using System;


namespace WelroLio.Capsure.Core.Network
{
    /// <summary>
    /// Tracks the outage state for the webservice and determines when to notify users.
    /// </summary>
    public interface IOfflineModeModel
    {
        /// <summary>
        /// Notifies subscribers when the <see cref="IsWorkingOfflineAvailable"/> property changes.
        /// </summary>
        event Action IsWorkingOfflineAvailableChanged;

        /// <summary>
        /// Notifies subscribers when the <see cref="IsWorkingOffline"/> property changes.
        /// </summary>
        event Action IsWorkingOfflineChanged;

        /// <summary>
        /// Handles which message box methods can be shown, and thus whether a failed web service request results in
        /// an offline dialog pop-up or just changes the button state, and whether the Restore
        /// button is enabled.
        /// </summary>
        bool IsWorkingOfflineAvailable { get; set; }

        /// <summary>
        /// True if the last webservice request failed, and the app is continuing in an offline operating mode.
        /// </summary>
        bool IsWorkingOffline { get; set; }

        /// <summary>
        /// Checks whether a particular feature should be enabled based on the offline state, and optionally
        /// also shows instructions to the user about an online request that didn't succeed.
        /// </summary>
        /// <param name="feature">The boundary of the app functionality to permit or block.</param>
        /// <param name="canShowPrompt">True to include a message box that informs the user that a particular online request failed.</param>
        /// <param name="continueAction">Optional code to run if the app is online or the user chose to retry an online operation.</param>
        /// <param name="stayOfflineAction">Optional code to run only if the app determined it should retain an offline state.</param>
        void CheckOfflineModeForFeature(OfflineModeFeatures feature, bool canShowPrompt, Action continueAction, Action stayOfflineAction = null);
    }

    /// <summary>
    /// Tracking different message box messages for different requests.
    /// </summary>
    /// <seealso cref="IOfflineModeModel"/>
    public enum OfflineModeFeatures
    {
        /// <summary>
        /// Unset to catch bugs in calling code.
        /// </summary>
        NotSet,

        /// <summary>
        /// Requests to retrieve the list of files for the device.
        /// </summary>
        Sync,

        /// <summary>
        /// The "Back Up File Cache" feature from the sync settings screen.
        /// </summary>
        BackUpFileCache,

        /// <summary>
        /// The "Register Device" menu item command on the Help menu.
        /// </summary>
        RegisterProduct,

        /// <summary>
        /// The "Check for Updates" menu item command on the Help menu.
        /// </summary>
        CheckForUpdates,
    }
}
