using System.Windows.Media.Imaging;

namespace WelroLio.Core.Utility
{
    public interface IImageUtility
    {
        /// <summary>
        /// Loads an image file.
        /// </summary>
        /// <returns>The image, or null if the file could not be read as an image.</returns>
        BitmapImage CreateImage(string filePath);

        byte[] ConvertImageToPngData(BitmapSource image);
    }
}
