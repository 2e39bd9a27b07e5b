/*
 * Builds file-system paths for the sync app, all under a CAPSURE Sync folder inside the Documents
 * special app folder that the base class resolves. The options files and the default measurement
 * file sit directly in that folder, while Cache and Resources are subfolders of it. Per-file-type
 * subfolders below those are named by pluralizing the enum member name. Path joining goes through
 * the file utility passed to the base constructor, and writes of embedded resources are handed to
 * the injected resource writer.
 */
using System;
using WelroLio.Core.Config;
using WelroLio.Core.ImportExport;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Utility
{
    /// <summary>
    /// Singleton provider of file system services (i.e. directory/file info) 
    /// specific to the CAPSURE Sync App and its various file system directories.
    /// </summary>
    [InjectedSingleton]
    public class SyncAppFileUtility : AppFileUtilityBase, ISyncAppFileUtility
    {
        #region App-specific file and directory name constants

        private const string AppOptionsFileName = "app_options.xml";
        private const string DeviceOptionsFileName = "device_options.xml";

        /// <summary>
        /// Base name only; GetDefaultSyncMeasurementOutputFilePath appends the .cxf extension.
        /// </summary>
        private const string DefaultSyncMeasurementFileName = @"LastMeasurements";

        private const string Cache = "Cache";
        private const string SyncResources = "Resources";

        /// <summary>
        /// Suffixes GetFolderNameForFileType uses to turn file-type names into plural folder names.
        /// </summary>
        private const string XEnding = "x";
        private const string XPluralEnding = "ces";
        private const string PluralEnding = "s";

        #endregion

        private readonly IResourceWriter _resourceWriter;

        /// <summary>
        /// 'Structor
        /// </summary>
        public SyncAppFileUtility(IFileUtility fileUtility, IResourceWriter resourceWriter)
            : base(fileUtility)
        {
            _resourceWriter = resourceWriter;
        }

        #region ISyncAppFileUtility Implementation

        /// <summary>
        /// Returns the full path to an app options file.
        /// </summary>
        /// <param name="syncAppOptionSet">the option file to return the path for</param>
        /// <returns>the full path to an app options file for the specified option set</returns>
        public string GetOptionsFilePath(SyncAppOptionSets syncAppOptionSet)
        {
            string optionsFileName;
            switch (syncAppOptionSet)
            {
                case SyncAppOptionSets.App:
                    {
                        optionsFileName = AppOptionsFileName;
                        break;
                    }
                case SyncAppOptionSets.Device:
                    {
                        optionsFileName = DeviceOptionsFileName;
                        break;
                    }
                // Any value other than App or Device throws instead of falling back to a default
                // file.
                default:
                    throw new ArgumentOutOfRangeException("syncAppOptionSet");
            }

            // Passes false, so building the options path does not ask the base class to create the
            // settings folder.
            string settingsDir = GetSpecialAppFolder(SpecialAppFolder.Documents, "CAPSURE Sync", false);
            return _fileUtility.CombinePath(settingsDir, optionsFileName);
        }

        /// <summary>
        /// Returns the full path to the default measurement file for measurements taken with the CAPSURE Sync app.
        /// </summary>
        public string GetDefaultSyncMeasurementOutputFilePath()
        {
            string measurementPath =
                GetSpecialSyncAppFolder(SpecialSyncAppFolders.DefaultSyncMeasurementOutput, true);
            return _fileUtility.CombinePath(measurementPath, DefaultSyncMeasurementFileName + ".cxf");
        }

        /// <summary>
        /// Shorthand overload that always asks for the folder to exist.
        /// </summary>
        public string GetSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder)
        {
            return GetSpecialSyncAppFolder(specialAppFolder, true);
        }

        /// <summary>
        /// All three folders share the same Documents root. ensureExists goes to both the root
        /// lookup and the subfolder join, so one flag covers both levels. Unknown values throw
        /// ArgumentException, whereas GetOptionsFilePath throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder, bool ensureExists)
        {
            switch (specialAppFolder)
            {
                case SpecialSyncAppFolders.DefaultSyncMeasurementOutput:
                    {
                        return GetSpecialAppFolder(SpecialAppFolder.Documents, "CAPSURE Sync", ensureExists);
                    }
                case SpecialSyncAppFolders.CacheRoot:
                    {
                        return _fileUtility.CombinePath(GetSpecialAppFolder(SpecialAppFolder.Documents, "CAPSURE Sync", ensureExists), Cache, ensureExists);
                    }
                case SpecialSyncAppFolders.SyncResources:
                    {
                        return _fileUtility.CombinePath(GetSpecialAppFolder(SpecialAppFolder.Documents, "CAPSURE Sync", ensureExists), SyncResources, ensureExists);
                    }
                default:
                    throw new ArgumentException("specialAppFolder");
            }
        }

        /// <summary>
        /// Resolves the parent special folder with ensureExists true, then returns what the base
        /// helper gives back for the named subfolder.
        /// </summary>
        public string EnsureSpecialSyncAppFolderSubdirExists(SpecialSyncAppFolders specialAppFolder, string dirName)
        {
            string specialFolder = GetSpecialSyncAppFolder(specialAppFolder);
            return EnsureSpecialAppFolderSubdirExists(specialFolder, dirName);
        }

        /// <summary>
        /// The folder name comes from the same pluralizing rule that
        /// GetFileInSpecialSyncAppFolderSubDir uses, so both methods land in the same Cache
        /// subfolder for a given file type.
        /// </summary>
        public string EnsureCacheRootSubdirExists(SyncWebService.FileTypes fileType)
        {
            string folderName = GetFolderNameForFileType(fileType);
            return EnsureSpecialSyncAppFolderSubdirExists(SpecialSyncAppFolders.CacheRoot, folderName);
        }

        public string GetFileInSpecialSyncAppFolder(SpecialSyncAppFolders specialAppFolder, string fileName)
        {
            string specialFolder = GetSpecialSyncAppFolder(specialAppFolder);
            return _fileUtility.CombinePath(specialFolder, fileName);
        }

        /// <summary>
        /// Unlike GetFileInSpecialSyncAppFolder, this creates the per-type subfolder as a side
        /// effect before building the path; the file itself is not touched.
        /// </summary>
        public string GetFileInSpecialSyncAppFolderSubDir(SpecialSyncAppFolders specialAppFolder, SyncWebService.FileTypes fileType, string fileName)
        {
            // first look for subdir for file type within app folders dir
            string subDirPath = GetFolderNameForFileType(fileType);
            string specialFolder = EnsureSpecialSyncAppFolderSubdirExists(specialAppFolder, subDirPath);

            // combine app folder w/file name and return
            return _fileUtility.CombinePath(specialFolder, fileName);
        }

        public string GetFolderNameForFileType(SyncWebService.FileTypes fileType)
        {
            // Uses the enum member name, so renaming a member changes its folder on disk, and
            // files under the old name are no longer looked up.
            string folderName = fileType.ToString();
            // EndsWith is case-sensitive here, so only a lowercase x or s counts. A name already
            // ending in s is kept as is.
            if (folderName.EndsWith(XEnding))
            {
                // i.e. Matrix becomes Matrices
                folderName = folderName.Remove(folderName.Length - 1) + XPluralEnding;
            }
            else if (!folderName.EndsWith(PluralEnding))
            {
                // i.e. Data becomes Datas
                folderName = folderName + PluralEnding;
            }
            return folderName;
        }

        /// <summary>
        /// The target folder is ensured through the one-argument overload, and the result is the
        /// resource writer's own success flag.
        /// </summary>
        public bool WriteEmbeddedResourceInSpecialSyncAppFolder(string resourcePath, SpecialSyncAppFolders specialAppFolder, string fileName)
        {
            string outputFilePath = GetFileInSpecialSyncAppFolder(specialAppFolder, fileName);
            return _resourceWriter.WriteEmbeddedResourceToDisk(resourcePath, outputFilePath);
        }

        #endregion
    }
}
