using System;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Device
{
    [InjectedSingleton]
    public class DeviceChipIdFormatter : IDeviceChipIdFormatter
    {
        private const int GoodFormatLength = 15;
        private const int GoodFormatDashPos = 2;
        private const char Dash = '-'; // this is a standard dash, NOT an HTML/unicode/multi-byte en dash
        private const int BadFormatLength = 16;

        /// <summary>
        /// Returns null for null, empty, or any length other than 15 or 16.
        /// </summary>
        public string FormatChipId(string chipId)
        {
            if (string.IsNullOrEmpty(chipId))
            {
                return null;
            }

            // already in the good format (15 characters with a dash at position 2)
            if (chipId.Length == GoodFormatLength && chipId[GoodFormatDashPos] == Dash)
            {
                // Returned as is, so the case is left untouched on this path.
                return chipId;
            }

            if (chipId.Length != BadFormatLength)
            {
                return null;
            }

            // if we're missing the dash, add it back here
            string formattedChipId = chipId.Substring(0, GoodFormatDashPos) + Dash + chipId.Substring(GoodFormatDashPos, chipId.Length - GoodFormatDashPos - 2);

            // lower case chip IDs to match the IDs used on other platforms
            formattedChipId = formattedChipId.ToLowerInvariant();

            return formattedChipId;
        }
    }
}
