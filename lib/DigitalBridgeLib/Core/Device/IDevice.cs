namespace WelroLio.Core.Device
{
    /// <summary>
    /// A device known to the device center.
    /// </summary>
    public interface IDevice : IDeviceInfo
    {
        /// <summary>Whether the device is connected and can take commands.</summary>
        bool IsAvailableToApplication { get; }

        bool IsCalibrating { get; }

        /// <summary>The device attribute's value, or null when the device has no such integer attribute.</summary>
        int? GetAttributeIntValue(string attributeName);
    }
}
