using System.Windows.Media.Imaging;

namespace WelroLio.Core.UI
{
    public interface IImageCache
    {
        /// <summary>
        /// Gets an image embedded in the calling assembly, by its file name (the end of its resource name); loaded once.
        /// </summary>
        /// <returns>The image, or null if the assembly holds no such image.</returns>
        BitmapImage GetImageFromCallingAssembly(string imageName);
    }
}
