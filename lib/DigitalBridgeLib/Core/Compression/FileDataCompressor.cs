using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;

namespace WelroLio.Core.Compression
{
    [InjectedSingleton]
    public class FileDataCompressor : IFileDataCompressor
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void CompressAndWriteBytesToFile(byte[] bytes, string filePath, bool shouldCompress)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                using (var fileStream = File.Create(filePath))
                using (var stream = shouldCompress ? new GZipStream(fileStream, CompressionMode.Compress) : (Stream)fileStream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
            {
                Log.ErrorFormat("Could not write [{0}]: {1}", filePath, exc);
                if (File.Exists(filePath)) { File.Delete(filePath); }
                throw;
            }
        }

        public byte[] ReadAndDecompressBytesFromFile(string filePath, bool isCompressed)
        {
            try
            {
                using (var fileStream = File.OpenRead(filePath))
                using (var stream = isCompressed ? new GZipStream(fileStream, CompressionMode.Decompress) : (Stream)fileStream)
                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
            catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException || exc is InvalidDataException)
            {
                Log.ErrorFormat("Could not read [{0}]: {1}", filePath, exc);
                return null;
            }
        }
    }
}
