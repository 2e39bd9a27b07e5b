using System;
using System.IO;

namespace WelroLio.Core.Utility
{
    public static class PlatformUtility
    {
        /// <summary>
        /// Whether the error is that of code needing WPF (PresentationCore, PresentationFramework) where the platform lacks it, as Mono does.
        /// </summary>
        public static bool IsMissingPlatformPart(Exception ex)
        {
            var fileNotFound = ex as FileNotFoundException;
            return ex is TypeLoadException || (fileNotFound != null && fileNotFound.FileName != null && fileNotFound.FileName.StartsWith("Presentation"));
        }
    }
}
