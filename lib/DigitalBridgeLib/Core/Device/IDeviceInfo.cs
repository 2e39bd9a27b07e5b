namespace WelroLio.Core.Device
{
    /// <summary>
    /// The identity of a device.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>The device's chip ID.</summary>
        string DeviceId { get; }

        /// <summary>The name XRD knows the device by (IXRDeviceCommandWrapper.DeviceNameOfResponse).</summary>
        string Name { get; }

        /// <summary>The chip ID as the device reports it.</summary>
        string ChipId { get; }

        /// <summary>The device's product name, for messages.</summary>
        string DisplayName { get; }

        string SerialNumber { get; }

        string ModelNumber { get; }

        string FirmwareVersionDescription { get; }

        DeviceBranding Branding { get; }
    }
}
