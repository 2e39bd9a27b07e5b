using XRite.DeviceServices;

namespace WelroLio.Core.Device
{
    public interface IDeviceFactory
    {
        /// <summary>A new command of that name; the caller disposes it.</summary>
        IXRDeviceCommandWrapper CreateCommandWrapper(string commandName);

        /// <summary>The bytes of the file as command data, or null when the file cannot be read.</summary>
        IXRDataWrapper CreateData(string filePath);
    }
}
