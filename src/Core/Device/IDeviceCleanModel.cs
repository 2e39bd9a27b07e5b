using System;


namespace WelroLio.Capsure.Core.Device
{
    /// <summary>
    /// Manages clean device command requests.
    /// </summary>
    public interface IDeviceCleanModel
    {
        /// <summary>
        /// Whether the last request was able to perform a clean of the device.
        /// </summary>
        /// <remarks>
        /// <para>Value may not be set if the command has not been executed yet.</para>
        /// </remarks>
        Boolean? WasDeviceCleanedByLastRequest { get; }

        /// <summary>
        /// Cleans the device.
        /// </summary>
        /// <param name="deviceId">ID of the device to clean.</param>
        /// <param name="endAction">Optional event to run upon command completion.</param>
        void CleanDevice(String deviceId, Action endAction);
    }
}
