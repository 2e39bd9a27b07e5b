namespace WelroLio.Core.Utility
{
    public interface IResourceWriter
    {
        /// <summary>
        /// Writes the embedded resource <paramref name="resourcePath"/> of the calling assembly to a file; returns whether it was found.
        /// </summary>
        bool WriteEmbeddedResourceToDisk(string resourcePath, string outputFilePath);
    }
}
