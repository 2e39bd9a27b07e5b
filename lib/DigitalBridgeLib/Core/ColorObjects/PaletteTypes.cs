namespace WelroLio.Core.ColorObjects
{
    public enum PaletteTypes
    {
        /// <summary>
        /// A fan deck supplied by the system (e.g. loaded from the local cache).
        /// </summary>
        SystemPalette,

        /// <summary>
        /// Colors measured by a device.
        /// </summary>
        Measurement
    }
}
