using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Utility
{
    [InjectedSingleton]
    public class SyncDeviceImageUtility : ISyncDeviceImageUtility
    {
        #region Member Variables

        private readonly IImageUtility _imageUtility;

        #endregion

        /// <summary>
        /// 'Structor
        /// </summary>
        public SyncDeviceImageUtility(IImageUtility imageUtility)
        {
            _imageUtility = imageUtility;
        }

        #region ISyncDeviceImageUtility Implementation

        /// <summary>
        /// Convert measurement data from the physical device into PNG data
        /// </summary>
        /// <param name="measurementImageData">the measurement data to be transformed</param>
        /// <returns>the backing bytes of a PNG representation of the measurement image data</returns>
        public byte[] ConvertMeasurementImageToPngData(byte[] measurementImageData)
        {
            // Image data is in 565 RGB format with little-endian byte order
            for (int i = 0, total = measurementImageData.Length / 2; i < total; i++)
            {
                // Each pixel is two bytes, low byte first. An odd trailing byte is left untouched
                // because the count is Length / 2.
                var px = (ushort)(measurementImageData[2 * i + 1] * 256 + measurementImageData[2 * i]);

                var r = (ushort)((px & 0xF800) >> 11);
                var g = (ushort)((px & 0x7E0) >> 5);
                var b = (ushort)(px & 0x1F);
                // This swaps the top and bottom 5-bit fields and keeps the 6-bit middle. For
                // example, bytes 00 F8 give 0xF800 (r=31, g=0, b=0) and are written back as 1F 00.
                px = (ushort)((ushort)(b << 11) + (ushort)(g << 5) + r);

                // The caller's array is rewritten in place, low byte first.
                measurementImageData[2 * i + 1] = (byte)((px & 0xFF00) >> 8);
                measurementImageData[2 * i] = (byte)(px & 0xFF);
            }

            PixelFormat format = PixelFormats.Bgr565;
            // 100 pixels of 2 bytes give a 200-byte stride, so the buffer must hold at least 20000
            // bytes for the fixed 100x100 size.
            int stride = 100 * ((format.BitsPerPixel + 7) / 8);
            var bitmapSource = BitmapSource.Create(100, 100, 96, 96, format, null, measurementImageData, stride);

            // Get image as PNG
            return _imageUtility.ConvertImageToPngData(bitmapSource);
        }

        #endregion
    }
}
