/*
 * Sends commands to a device by id: lock, unlock, sync image, clock, reboot or any named command.
 * Each returns a bool and takes a completion callback, and for named commands that callback
 * receives the response wrapper.
 */
using System;
using XRite.DeviceServices;
using WelroLio.Core.Device;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncDeviceCommandSender
    {
        bool BeginLockScreenForDeviceSync(string deviceId, Action endAction);
        bool BeginSetSyncImage(string deviceId, Action endAction);
        bool BeginSendSetClockCommand(string deviceId, DateTime value, Action endAction);
        bool BeginUnlockScreenForDeviceSync(string deviceId, Action endAction);
        bool BeginRebootDevice(string deviceId, Action endAction);
        bool IsProcessingDeviceReboot { get; }

        bool SendCommandNamed(string deviceId, string commandName, Action<IXRDeviceCommandResponseWrapper> endAction);
    }
}
