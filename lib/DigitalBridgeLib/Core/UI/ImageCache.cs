using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using log4net;
using WelroLio.Core.Config;

namespace WelroLio.Core.UI
{
    [InjectedSingleton]
    public class ImageCache : IImageCache
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Dictionary<string, BitmapImage> _images = new Dictionary<string, BitmapImage>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BitmapImage GetImageFromCallingAssembly(string imageName)
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            string key = assembly.FullName + "|" + imageName;

            lock (_images)
            {
                BitmapImage image;
                if (!_images.TryGetValue(key, out image))
                {
                    image = LoadImage(assembly, imageName);
                    _images[key] = image;
                }
                return image;
            }
        }

        private static BitmapImage LoadImage(Assembly assembly, string imageName)
        {
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(
                name => name.Equals(imageName, StringComparison.OrdinalIgnoreCase)
                        || name.EndsWith("." + imageName, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                Log.ErrorFormat("Image [{0}] is not embedded in assembly [{1}].", imageName, assembly.GetName().Name);
                return null;
            }

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
