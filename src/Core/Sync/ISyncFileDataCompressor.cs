/*
 * Reads cached file data as bytes or text, uncompresses it to a temp data file and deletes that
 * file, and writes bytes with optional compression.
 */
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public interface ISyncFileDataCompressor
    {
        byte[] ReadBytesFromFile(FileInfoItem fileInfo);
        string ReadStringFromFile(FileInfoItem fileInfo);
        bool UncompressToTempDataFile(FileInfoItem fileInfo);
        void DeleteTempDataFile(FileInfoItem fileInfo);

        void WriteBytesToFile(byte[] bytes, string filePath, bool shouldCompressFile);
    }
}
