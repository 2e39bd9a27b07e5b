// Stand-in for the X-Rite Device Services SDK: what changed about a device the device centre reports.
namespace XRite.DeviceServices
{
    public enum XRDeviceCenterDeviceChangeType
    {
        DeviceAdded,
        DeviceRemoved,
        PropertyChanged
    }
}
