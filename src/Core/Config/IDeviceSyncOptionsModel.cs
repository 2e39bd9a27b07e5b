using System;
using System.ComponentModel;
using WelroLio.Core.Config;


namespace WelroLio.Capsure.Core.Config
{
    /// <summary>
    /// Options that can be saved with the settings.  Note that this implements INotifyPropertyChanged.
    /// </summary>
    /// <seealso cref="IDeviceSyncOptionSet" />
    public interface IDeviceSyncOptionsModel : IBaseOptionsModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the option set for a specific device.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        IDeviceSyncOptionSet this[string deviceId] { get; }

        /// <summary>
        /// Whether the sync tray diagnostic commands should be exposed in the Help menu.
        /// </summary>
        Boolean AreSyncTrayTestCommandsVisible { get; }

        /// <summary>
        /// The URL from which to check for newer versions of this tray, for XP.
        /// </summary>
        String AutoUpdateFeedUrl { get; }

        /// <summary>
        /// The URL from which to check for newer versions of this tray, for Desktop.
        /// </summary>
        String AutoUpdateFeedUrlDesktop { get; }

        /// <summary>
        /// True if the lowest-level XRD logging should be saved to files.
        /// </summary>
        /// <remarks>
        /// <para>The file logging remains to help debug older instruments such as the Color Muse.</para>
        /// </remarks>
        Boolean IsLowestLevelXRDLoggingEnabled { get; }

        /// <summary>
        /// Whether the app should sync automatically when a device is plugged in.
        /// </summary>
        Boolean ShouldAutoSyncAtDeviceConnection { get; set; }

        /// <summary>
        /// Whether the app should show the list of files before the next sync is performed.
        /// </summary>
        Boolean ShouldShowUpdateListBeforeSync { get; set; }

        /// <summary>
        /// Path of the file to which sync measurements are written.
        /// </summary>
        String SyncMeasurementOutputFilePath { get; set; }

        /// <summary>
        /// Address of the sync web service.
        /// </summary>
        String SyncServiceAddress { get; }

        /// <summary>
        /// Name of the endpoint configuration used for the sync web service.
        /// </summary>
        String SyncServiceEndpointConfigurationName { get; }

        /// <summary>
        /// Read timeout, in milliseconds, for file downloads from the web.
        /// </summary>
        int WebFileDownloadReadTimeoutMs { get; }
    }
}
