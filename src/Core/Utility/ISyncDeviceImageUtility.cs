/*
 * Converts raw measurement image bytes to PNG-encoded bytes.
 */
using WelroLio.Core.ColorObjects;

namespace WelroLio.Capsure.Core.Utility
{
    public interface ISyncDeviceImageUtility
    {
        byte[] ConvertMeasurementImageToPngData(byte[] measurementImageData);
  }
}
