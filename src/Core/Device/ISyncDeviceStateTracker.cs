using System;
using System.ComponentModel;
using WelroLio.Core.Device;
using XRite.DeviceServices;


namespace WelroLio.Capsure.Core.Device
{
    /// <summary>
    /// Services to support managing the XRD device for the CapSure SyncTray and tracking its connection state.
    /// </summary>
    public interface ISyncDeviceStateTracker : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Notifies subscribers when the device state of an active device changes, e.g., busy or calibrating.
        /// </summary>
        event Action DeviceStateChanged;

        /// <summary>
        /// Actual device API wrapper for the active device from XRD Device Services.
        /// </summary>
        IDevice ActiveDevice { get; }

        /// <summary>
        /// Whether an XRD device is connected to the tray and ready for commands.
        /// </summary>
        Boolean HasActiveDevice { get; }

        /// <summary>
        /// Device info object from XRD of the active device.
        /// </summary>
        IDeviceInfo ActiveDeviceInfo { get; }

        /// <summary>
        /// The chip ID string of the currently active device from XRD Device Services.
        /// </summary>
        String ActiveDeviceId { get; }

        /// <summary>
        /// Whether an XRD device is connected to the tray and a valid device ID is available.
        /// </summary>
        Boolean HasActiveDeviceId { get; }

        /// <summary>
        /// Gets a value indicating whether the active device is being calibrated.
        /// </summary>
        bool IsActiveDeviceCalibrating { get; }

        /// <summary>
        /// Gets the device with the specified name from XRD, if this device is installed and working on this machine.
        /// </summary>
        /// <param name="deviceName">Name of the device to retrieve.</param>
        /// <returns>
        /// A model representing the device from XRD, or null if the device can't be found.
        /// </returns>
        IDevice GetDevice(string deviceName);

        /// <summary>
        /// Whether the device with the specified ID is attached and ready for commands.
        /// </summary>
        /// <param name="deviceId">Device ID.</param>
        Boolean IsDeviceAvailable(String deviceId);

        /// <summary>
        /// Accepts a device command to send to the device and returns whether the command could be sent.
        /// </summary>
        /// <param name="deviceId">The device to receive the command.</param>
        /// <param name="command">The message to be sent to the device.</param>
        /// <param name="endAction">The code to run when the message has completed execution in the device.</param>
        /// <param name="commandCompletedDelegateType">The type of interaction to be implemented in the XRD AsyncCommand method.</param>
        /// <returns>
        ///     <c>True</c> only if the command was sent to the device.
        /// </returns>
        Boolean SendCommandToDevice(String deviceId, IXRDeviceCommandWrapper command, Delegate endAction,
                                    CommandCompletedDelegateTypes commandCompletedDelegateType);

        /// <summary>
        /// Executes the command as an asynchronous command.
        /// </summary>
        /// <param name="deviceId">The device to receive the command.</param>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="endAction">The code to run when the message has completed execution in the device.</param>
        /// <returns>
        /// true if the command was accepted; otherwise, false.
        /// </returns>
        Boolean SendCommandToDevice(String deviceId, IXRDeviceCommandWrapper command,
                                    Action<IXRDeviceCommandResponseWrapper> endAction);

        /// <summary>
        /// Executes the command as an asynchronous command.
        /// </summary>
        /// <param name="deviceId">The device to receive the command.</param>
        /// <param name="command">The command to be sent to the device.</param>
        /// <param name="endAction">The code to run when the message has completed execution in the device.</param>
        /// <param name="commandTimeoutMs">The time in milliseconds until the device will issue a timeout for the command.</param>
        /// <returns>
        /// true if the command was accepted; otherwise, false.
        /// </returns>
        Boolean SendCommandToDevice(String deviceId, IXRDeviceCommandWrapper command,
                                    Action<IXRDeviceCommandResponseWrapper> endAction, int commandTimeoutMs);

        /// <summary>
        /// Method that creates a command with the specified commandName and sends it to XRD.
        /// </summary>
        /// <param name="deviceId">The device to receive the command.</param>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="endAction">The end action.</param>
        /// <returns>
        /// true if the command was accepted; otherwise, false.
        /// </returns>
        Boolean SendCommandNamed(string deviceId, string commandName, Action<IXRDeviceCommandResponseWrapper> endAction);

        /// <summary>
        /// Reboots the specified device.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="endAction">The code to run when the message has completed execution in the device.</param>
        bool RebootDevice(string deviceId, Action<IXRDeviceCommandResponseWrapper> endAction);
    }
}
