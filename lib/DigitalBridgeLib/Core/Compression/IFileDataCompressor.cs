namespace WelroLio.Core.Compression
{
    public interface IFileDataCompressor
    {
        /// <summary>
        /// Writes the bytes to the file, gzip-compressed if <paramref name="shouldCompress"/>; throws if it cannot, leaving no partial file.
        /// </summary>
        void CompressAndWriteBytesToFile(byte[] bytes, string filePath, bool shouldCompress);

        /// <summary>
        /// Reads the file's bytes, decompressing them if <paramref name="isCompressed"/>; <c>null</c> if they cannot be read.
        /// </summary>
        byte[] ReadAndDecompressBytesFromFile(string filePath, bool isCompressed);
    }
}
