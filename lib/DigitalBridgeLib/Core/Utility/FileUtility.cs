using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class FileUtility : IFileUtility
    {
        public string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public string CombinePath(string path1, string path2, bool ensureExists)
        {
            var path = Path.Combine(path1, path2);
            if (ensureExists)
                Directory.CreateDirectory(path);

            return path;
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public bool DirectoryExists(string dirPath)
        {
            return Directory.Exists(dirPath);
        }

        public void CreateDirectory(string dirPath)
        {
            Directory.CreateDirectory(dirPath);
        }

        public void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        public void DeleteDirectory(string dirPath)
        {
            if (Directory.Exists(dirPath))
                Directory.Delete(dirPath, true);
        }

        public long GetFileSize(string filePath)
        {
            return new FileInfo(filePath).Length;
        }

        public IList<string> GetFullPathsOfFilesInDir(string dirPath, string extension)
        {
            if (!Directory.Exists(dirPath))
                return new List<string>();

            return Directory.GetFiles(dirPath, "*" + extension).Select(Path.GetFullPath).ToList();
        }

        public string GetParentFullPath(string path)
        {
            return Path.GetDirectoryName(Path.GetFullPath(path));
        }

        public string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        public string GetTempFilePath()
        {
            return Path.GetTempFileName();
        }

        public string GetRelativeUriPathOfFileInSubDir(string baseFilePath, string filePath)
        {
            var baseUri = new Uri(Path.GetFullPath(baseFilePath));
            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(new Uri(Path.GetFullPath(filePath))).ToString());
        }
    }
}
