using System;

namespace WelroLio.Core.Compression
{
    /// <summary>
    /// Writes a folder to a zip archive and reads it back, in the background.
    /// </summary>
    public interface IFolderCompressor
    {
        /// <summary>
        /// Archives the folder (as the archive's top-level folder) after <paramref name="archiveProcessor"/> has pruned it,
        /// then calls <paramref name="finishAction"/> with whether it succeeded.
        /// </summary>
        void BeginCompress(string folderPath, string archiveFilePath, IFolderArchiveProcessor archiveProcessor, Action<bool> finishAction);

        /// <summary>
        /// Extracts the archive into the folder, replacing files of the same name, and fails on an entry outside it; then calls
        /// <paramref name="finishAction"/> with whether it succeeded.
        /// </summary>
        void BeginDecompress(string archiveFilePath, string destinationFolderPath, Action<bool> finishAction);
    }
}
