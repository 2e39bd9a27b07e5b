using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Core.Compression
{
    [InjectedSingleton]
    public class FolderCompressor : IFolderCompressor
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BeginCompress(string folderPath, string archiveFilePath, IFolderArchiveProcessor archiveProcessor, Action<bool> finishAction)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                var wasSuccess = false;
                try
                {
                    var topLevelFolder = new FolderRecord(folderPath);
                    if (archiveProcessor != null)
                    {
                        archiveProcessor.ProcessForCompress(topLevelFolder);
                    }

                    if (File.Exists(archiveFilePath))
                    {
                        File.Delete(archiveFilePath);
                    }

                    using (var archive = ZipFile.Open(archiveFilePath, ZipArchiveMode.Create))
                    {
                        AddFolder(archive, topLevelFolder, topLevelFolder.Name + "/");
                    }

                    Log.InfoFormat("Archived [{0}] to [{1}].", folderPath, archiveFilePath);
                    wasSuccess = true;
                }
                catch (Exception exc)
                {
                    Log.ErrorFormat("Error archiving [{0}] to [{1}]:{2}{3}", folderPath, archiveFilePath, Environment.NewLine, exc);
                }

                DelegateHelper.BeginInvoke(finishAction, wasSuccess);
            });
        }

        private static void AddFolder(ZipArchive archive, FolderRecord folder, string entryPrefix)
        {
            archive.CreateEntry(entryPrefix);
            foreach (var filePath in folder.FilePaths)
            {
                archive.CreateEntryFromFile(filePath, entryPrefix + Path.GetFileName(filePath));
            }
            foreach (var subFolder in folder.Folders)
            {
                AddFolder(archive, subFolder, entryPrefix + subFolder.Name + "/");
            }
        }

        public void BeginDecompress(string archiveFilePath, string destinationFolderPath, Action<bool> finishAction)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                var wasSuccess = false;
                try
                {
                    // Every entry must land inside the destination folder.
                    var destinationFullPath = Path.GetFullPath(destinationFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    using (var archive = ZipFile.OpenRead(archiveFilePath))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var path = Path.GetFullPath(Path.Combine(destinationFolderPath, entry.FullName));
                            if (!path.StartsWith(destinationFullPath, StringComparison.Ordinal))
                                throw new IOException(String.Format("Archive entry [{0}] lies outside [{1}].", entry.FullName, destinationFolderPath));

                            if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                            {
                                Directory.CreateDirectory(path);
                                continue;
                            }

                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            entry.ExtractToFile(path, true);
                        }
                    }

                    Log.InfoFormat("Extracted [{0}] into [{1}].", archiveFilePath, destinationFolderPath);
                    wasSuccess = true;
                }
                catch (Exception exc)
                {
                    Log.ErrorFormat("Error extracting [{0}] into [{1}]:{2}{3}", archiveFilePath, destinationFolderPath, Environment.NewLine, exc);
                }

                DelegateHelper.BeginInvoke(finishAction, wasSuccess);
            });
        }
    }
}
