using System.Collections.Generic;
using WelroLio.Core.Data;

namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// A named color with its values and, for a device measurement, what the device reported about it.
    /// </summary>
    public class Color : NamedIdentifiedObjectBase
    {
        public Color()
        {
            ColorValues = new List<ColorValue>();
            MeasurementIndex = -1;
        }

        public List<ColorValue> ColorValues { get; private set; }

        public bool HasColorValues
        {
            get { return ColorValues.Count > 0; }
        }

        /// <summary>
        /// The fan deck color this color is bridged (matched) to, if any.
        /// </summary>
        public Color BridgedColor { get; set; }

        public bool HasBridgedColor
        {
            get { return BridgedColor != null; }
        }

        #region Measurement

        /// <summary>
        /// Index of the measurement in the device's measurement set, -1 if not measured.
        /// </summary>
        public int MeasurementIndex { get; set; }

        /// <summary>
        /// Name of the fan deck color the device matched the measurement to.
        /// </summary>
        public string MeasurementBridgeColorName { get; set; }

        /// <summary>
        /// Device file id of the fan deck the device matched the measurement to.
        /// </summary>
        public string MeasurementBridgeDeviceFileId { get; set; }

        public string MeasurementAudioDeviceFileName { get; set; }

        public string MeasurementAudioLocalFullFilePath { get; set; }

        public string MeasurementAudioLocalRelativeUriPath { get; set; }

        /// <summary>
        /// PNG data of the image the device took with the measurement.
        /// </summary>
        public byte[] MeasurementImageData { get; set; }

        #endregion
    }
}
