/*
 * Decides whether one version string is newer than another and picks the newest from a list. A
 * version is one digit, one separator character and two digits, optionally followed by one capital
 * letter, as in 1.01 or 1.01A. IsVersionNewer compares the numeric part as a System.Version and
 * looks at the trailing letter only when the numbers tie. GetNewestVersion folds a list through
 * IsVersionNewer. A numeric part that cannot be parsed is logged and treated as missing.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync
{
    [InjectedSingleton]
    public class VersionComparer : IVersionComparer
    {
        // ReSharper disable InconsistentNaming
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once at type initialization, so this class does not see a log level changed later.
        /// </summary>
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        // ReSharper restore InconsistentNaming

        private const string VersionDigitsPattern = @"^\d{1}.\d{2}";
        private const string VersionAlphaPattern = @"[A-Z]?$";
        private const string VersionMatchPattern = @"^\d{1}.\d{2}[A-Z]?$";

        #region IVersionComparer Members

        /// <summary>
        /// True only when version2 is strictly newer, so equal versions give false. Blank strings
        /// pass validation but yield no numeric part, so a blank version1 loses to any non-blank
        /// version2, and a blank version2 never wins.
        /// </summary>
        public bool IsVersionNewer(string version1, string version2)
        {
            // returns true if version2 is newer changelist than version1

            // validate
            if (!IsVersionValid(version1) || !IsVersionValid(version2))
            {
                return false;
            }

            // check digit revision (1.01)
            Version versionDigits1 = GetMatchVersion(version1, VersionDigitsPattern);
            Version versionDigits2 = GetMatchVersion(version2, VersionDigitsPattern);
            int versionDigitsComparison;
            if (versionDigits2 != null)
            {
                if (versionDigits1 != null)
                {
                    // Version reads the digits as major.minor, so 1.09 becomes 1.9 and 1.10 stays
                    // 1.10. Their comparison is positive, so 1.10 is newer.
                    versionDigitsComparison = versionDigits2.CompareTo(versionDigits1);
                    if (versionDigitsComparison < 0)
                    {
                        return false;
                    }
                    if (versionDigitsComparison > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // second version missing/invalid
                return false;
            }

            // check alpha revision (A or nothing)
            string versionAlpha1 = GetMatchAlphaCharacter(version1, VersionAlphaPattern);
            string versionAlpha2 = GetMatchAlphaCharacter(version2, VersionAlphaPattern);


            // The numbers tie here. No letter ranks below any letter, so going from 1.01 to 1.01A
            // is newer but the reverse is not. When both have letters, B after A is newer.
            if (versionAlpha1 == null)
            {
                return versionAlpha2 != null;
            }

            if (versionAlpha2 != null && versionAlpha2.CompareTo(versionAlpha1) > 0)
            {
                return true;
            }

            return false;
        }

        private static string GetMatchAlphaCharacter(string version, string versionPattern)
        {
            if (version == null || versionPattern == null)
            {
                return null;
            }

            string matchChar = null;
            Match match = Regex.Match(version, versionPattern);
            // The alpha pattern can match an empty string at the end, so a version without a
            // letter succeeds with length zero and gives null.
            if (match.Success && match.Length > 0)
            {
                matchChar = match.Value;
            }
            return matchChar;
        }

        private static Version GetMatchVersion(string version, string versionPattern)
        {
            if (String.IsNullOrEmpty(version) || version.Trim().Length == 0)
            {
                return null;
            }

            Version matchVersion = null;
            Match match = Regex.Match(version, versionPattern);
            if (match.Success)
            {
                // A match that Version cannot parse is logged and left null, which IsVersionNewer
                // treats like a missing version.
                try
                {
                    matchVersion = new Version(match.Value);
                }
                catch (Exception ex)
                {
                    if (IsLogErrorEnabled)
                    {
                        Log.ErrorFormat("Error parsing version string [{0}], ignoring value:{1}{2}",
                            match.Value, Environment.NewLine, ex);
                    }
                }
            }
            return matchVersion;
        }

        /// <summary>
        /// Ties keep the earlier entry, because a later one replaces it only when strictly newer.
        /// An invalid first entry is never replaced, since IsVersionNewer returns false whenever
        /// either side fails validation. An empty array throws.
        /// </summary>
        public string GetNewestVersion(params string[] versions)
        {
            if (versions.Length <= 0)
            {
                throw new ArgumentException("Invalid number of string versions");
            }

            // start w/first version
            string newestVersion = versions[0];

            // iterate thru remaining versions, keeping the newest
            for (int index = 1; index < versions.Length; index++)
            {
                bool itemIsNewer = IsVersionNewer(newestVersion, versions[index]);
                if (itemIsNewer)
                {
                    newestVersion = versions[index];
                }
            }

            return newestVersion;
        }

        public bool IsVersionValid(string version)
        {
            if (String.IsNullOrEmpty(version) || version.Trim().Length == 0)
            {
                return true;
            }
            return Regex.IsMatch(version, VersionMatchPattern);
        }

        #endregion
    }
}
