using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using log4net;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class ImageUtility : IImageUtility
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BitmapImage CreateImage(string filePath)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // Read the whole file now, so that it is not kept open
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(filePath, UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception exc)
            {
                Log.Error(String.Format("Could not load image [{0}].", filePath), exc);
                return null;
            }
        }

        public byte[] ConvertImageToPngData(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
