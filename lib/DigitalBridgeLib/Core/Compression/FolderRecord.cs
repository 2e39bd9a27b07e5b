using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelroLio.Core.Compression
{
    /// <summary>
    /// A folder to archive: its files and sub-folders, which may be pruned before the archive is written.
    /// </summary>
    public class FolderRecord
    {
        public FolderRecord(string folderPath)
        {
            FullPath = Path.GetFullPath(folderPath);
            Name = Path.GetFileName(FullPath.TrimEnd(Path.DirectorySeparatorChar));
            FilePaths = Directory.GetFiles(FullPath).ToList();
            Folders = Directory.GetDirectories(FullPath).Select(path => new FolderRecord(path)).ToList();
        }

        public string Name { get; private set; }

        public string FullPath { get; private set; }

        public List<string> FilePaths { get; private set; }

        public List<FolderRecord> Folders { get; private set; }

        /// <summary>
        /// Leaves out of the archive the sub-folder with the name, if there is one.
        /// </summary>
        public void RemoveFolderNamed(string folderName)
        {
            Folders.RemoveAll(folder => folder.Name == folderName);
        }
    }
}
