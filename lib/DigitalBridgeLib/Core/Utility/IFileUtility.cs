using System.Collections.Generic;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// File system services.
    /// </summary>
    public interface IFileUtility
    {
        string CombinePath(string path1, string path2);

        /// <summary>
        /// Combines the paths; creates the resulting folder when <paramref name="ensureExists"/>.
        /// </summary>
        string CombinePath(string path1, string path2, bool ensureExists);

        bool FileExists(string filePath);

        bool DirectoryExists(string dirPath);

        void CreateDirectory(string dirPath);

        void DeleteFile(string filePath);

        void DeleteDirectory(string dirPath);

        long GetFileSize(string filePath);

        IList<string> GetFullPathsOfFilesInDir(string dirPath, string extension);

        string GetParentFullPath(string path);

        string GetFileNameWithoutExtension(string filePath);

        string GetTempFilePath();

        /// <summary>
        /// The path of <paramref name="filePath"/> relative to the folder of <paramref name="baseFilePath"/>, as a URI path.
        /// </summary>
        string GetRelativeUriPathOfFileInSubDir(string baseFilePath, string filePath);
    }
}
