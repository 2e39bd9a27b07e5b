namespace WelroLio.Core.Data
{
    /// <summary>
    /// One set of values describing a color, with the instrument that measured it (none for a fan deck's own values).
    /// </summary>
    public abstract class ColorValue
    {
        public string DeviceModel { get; set; }

        public string DeviceSerialNumber { get; set; }
    }
}
