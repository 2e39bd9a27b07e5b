using System;
using System.Collections.Generic;
using XRite.DeviceServices;

namespace WelroLio.Core.Device
{
    /// <summary>
    /// The devices of XRD and the commands sent to them. Events and end actions come on the dispatcher.
    /// </summary>
    public interface IDeviceCenter
    {
        /// <summary>A device arrived, left or changed.</summary>
        event Action<IDevice, XRDeviceCenterDeviceChangeType> DeviceUpdateReceived;

        bool HasDevices { get; }

        IEnumerable<IDevice> Devices { get; }

        /// <summary>The device of that name, or null.</summary>
        IDevice GetDevice(string deviceName);

        /// <summary>Starts listening to XRD: devices already connected, and those that come later, are reported.</summary>
        void Start();

        /// <summary>Sends the command; returns false when the device cannot take it (the end action is then not called).</summary>
        bool SendCommand(IDevice device, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType);

        /// <summary>Sends the command; the device answers with a timeout error after <paramref name="commandTimeoutMs"/>.</summary>
        bool SendCommand(IDevice device, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType, int commandTimeoutMs);
    }
}
