namespace WelroLio.Core.StateTrackers
{
    /// <summary>
    /// Names of the device state tracker's properties, as its PropertyChanged events carry them.
    /// </summary>
    public static class DeviceStateTrackerProperties
    {
        public const string HasActiveDevice = "HasActiveDevice";
        public const string IsActiveDeviceCalibrating = "IsActiveDeviceCalibrating";
    }
}
