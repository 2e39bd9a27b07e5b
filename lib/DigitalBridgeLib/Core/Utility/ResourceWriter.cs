using System.IO;
using System.Linq;
using System.Reflection;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class ResourceWriter : IResourceWriter
    {
        public bool WriteEmbeddedResourceToDisk(string resourcePath, string outputFilePath)
        {
            var assembly = new[] { Assembly.GetCallingAssembly(), Assembly.GetEntryAssembly(), GetType().Assembly }
                .FirstOrDefault(a => a != null && a.GetManifestResourceInfo(resourcePath) != null);
            if (assembly == null)
                return false;

            using (var resource = assembly.GetManifestResourceStream(resourcePath))
            using (var output = File.Create(outputFilePath))
            {
                resource.CopyTo(output);
            }
            return true;
        }
    }
}
