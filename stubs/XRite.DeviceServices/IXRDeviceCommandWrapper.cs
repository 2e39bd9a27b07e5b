// Stand-in for the X-Rite Device Services SDK: a command to send to a device.
using System;

namespace XRite.DeviceServices
{
    public interface IXRDeviceCommandWrapper : IDisposable
    {
        /// <summary>The command's handle; <see cref="XRDeviceCommandWrapper(IntPtr, bool)"/> wraps it again.</summary>
        IntPtr Pointer { get; }

        string Name { get; }

        /// <summary>The data sent with the command (a file to upload, an image).</summary>
        IXRDataWrapper Data { get; set; }

        /// <summary>The name of the device the command was sent to.</summary>
        string DeviceNameOfResponse { get; }

        void SetArgument(string name, string value);

        /// <summary>The argument's value, or null when it was not set.</summary>
        string GetArgumentStringValue(string name);
    }
}
