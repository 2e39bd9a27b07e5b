namespace WelroLio.Capsure.Core.Device
{
    /// <summary>
    /// Converts XRD's display chip IDs to be acceptable to the fan deck sync web service.
    /// </summary>
    public interface IDeviceChipIdFormatter
    {
        /// <summary>
        /// Converts the XRD chip ID into the form needed by the fan deck sync web service.
        /// </summary>
        /// <param name="chipId">The chip id.</param>
        /// <returns>The converted ID.</returns>
        string FormatChipId(string chipId);
    }
}
