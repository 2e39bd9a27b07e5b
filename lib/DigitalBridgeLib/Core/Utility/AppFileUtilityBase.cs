using System;
using System.IO;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Base of an app's provider of its own folders.
    /// </summary>
    public abstract class AppFileUtilityBase
    {
        protected readonly IFileUtility _fileUtility;

        protected AppFileUtilityBase(IFileUtility fileUtility)
        {
            _fileUtility = fileUtility;
        }

        /// <summary>
        /// The app's folder <paramref name="appFolderName"/> inside the special folder; created when <paramref name="ensureExists"/>.
        /// </summary>
        protected string GetSpecialAppFolder(SpecialAppFolder specialAppFolder, string appFolderName, bool ensureExists)
        {
            string root;
            switch (specialAppFolder)
            {
                case SpecialAppFolder.Documents:
                    root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("specialAppFolder");
            }

            return _fileUtility.CombinePath(root, appFolderName, ensureExists);
        }

        protected string EnsureSpecialAppFolderSubdirExists(string specialFolder, string dirName)
        {
            return _fileUtility.CombinePath(specialFolder, dirName, true);
        }
    }
}
