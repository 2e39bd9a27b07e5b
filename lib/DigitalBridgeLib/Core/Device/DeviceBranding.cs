namespace WelroLio.Core.Device
{
    /// <summary>
    /// What a device's product line supports.
    /// </summary>
    public class DeviceBranding
    {
        public DeviceBranding(bool supportsFileSynchronization)
        {
            SupportsFileSynchronization = supportsFileSynchronization;
        }

        public bool SupportsFileSynchronization { get; private set; }
    }
}
