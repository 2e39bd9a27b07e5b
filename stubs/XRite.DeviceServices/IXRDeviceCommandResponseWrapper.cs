// Stand-in for the X-Rite Device Services SDK: a device's answer to a command.
using System;

namespace XRite.DeviceServices
{
    public interface IXRDeviceCommandResponseWrapper : IDisposable
    {
        /// <summary>The command answered.</summary>
        IXRDeviceCommandWrapper Command { get; }

        bool IsSuccess { get; }

        /// <summary>"Success", or the error code of a failed command.</summary>
        string ErrorCodeString { get; }

        /// <summary>The data answered (GetFiles: an array of dictionaries; Download, GetMeasurementImageAtIndex: bytes), or null.</summary>
        IXRDataWrapper Data { get; }

        /// <summary>The measurements answered to GetMeasurements, or null.</summary>
        IXRMeasurementSetWrapper CopyMeasurementSetWrapper();
    }
}
