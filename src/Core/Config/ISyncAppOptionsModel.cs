using System;
using System.ComponentModel;
using WelroLio.Core.Config;


namespace WelroLio.Capsure.Core.Config
{
    /// <summary>
    /// User preference node used by SyncTray.
    /// </summary>
    /// <remarks>
    /// <para>The UserSettings values may or may not be used directly, so these are implemented through a separate class
    /// for clarity rather than integrated into the namespace extension.</para>
    /// </remarks>
    public interface ISyncAppOptionsModel : IBaseOptionsModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Enables or disables the option for showing a window to notify the user that regular registration
        /// is advised.  Set to false to temporarily suppress until the next app run.
        /// </summary>
        /// <value><c>true</c> if this window should be shown; otherwise, <c>false</c>.</value>
        Boolean CanShowRegistrationReminders { get; set; }

        /// <summary>
        /// Gets or sets the last registration notification date.
        /// </summary>
        DateTime LastRegistrationPromptDateTime { get; set; }

        /// <summary>
        /// The number of times to retry for a webservice request that failed.
        /// </summary>
        int WSRequestMaxRetries { get; }

        /// <summary>
        /// The maximum amount of time, in milliseconds, to use for thread sleeps between webservice request retries.
        /// </summary>
        int WSRequestMaxRetryDelayMs { get; }

        /// <summary>
        /// Whether the last webservice request failed, the app is continuing in an offline operating mode.
        /// </summary>
        bool IsWorkingOffline { get; set; }
    }
}
