/*
 * Holds application-wide sync settings in their own options file, which is loaded once when the
 * singleton is built. Each property reads a key named after the Keys enum and falls back to a
 * default when the file lacks it. The retry limit and retry delay have no setter here, so their
 * values come only from the file or the default.
 */
using System;
using log4net;
using WelroLio.Capsure.Core.Utility;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Config
{
    [InjectedSingleton]
    public class SyncAppOptionsModel : BaseOptionsModel, ISyncAppOptionsModel
    {
        public SyncAppOptionsModel(IFileUtility fileUtility, ISyncAppFileUtility syncAppFileUtility)
            : base(fileUtility, syncAppFileUtility.GetOptionsFilePath(SyncAppOptionSets.App))
        {
            // always do this when singleton instance is constructed
            Load();
        }

        public bool CanShowRegistrationReminders
        {
            get
            {
                return _data.GetValue(Keys.CanShowRegistrationReminders.ToString(), Defaults.CanShowRegistrationReminders);
            }
            set
            {
                _data.SetValue(Keys.CanShowRegistrationReminders.ToString(), value);
            }
        }
        
        public DateTime LastRegistrationPromptDateTime
        {
            get
            {
                // DateTime.MinValue means that no registration prompt has been recorded.
                return _data.GetValue(Keys.LastRegistrationPromptDateTime.ToString(), DateTime.MinValue);
            }
            set
            {
                _data.SetValue(Keys.LastRegistrationPromptDateTime.ToString(), value);
            }
        }

        public int WSRequestMaxRetries
        {
            get
            {
                // Defaults to 3 retries when the file does not set a value.
                return _data.GetValue(Keys.WSRequestMaxRetries.ToString(), Defaults.WSRequestMaxRetries);
            }
        }

        public int WSRequestMaxRetryDelayMs
        {
            get
            {
                // Defaults to 2000 ms, two seconds.
                return _data.GetValue(Keys.WSRequestMaxRetryDelayMs.ToString(), Defaults.WSRequestMaxRetryDelayMs);
            }
        }

        public bool IsWorkingOffline
        {
            get
            {
                return _data.GetValue(Keys.IsWorkingOffline.ToString(), Defaults.IsWorkingOffline);
            }
            set
            {
                _data.SetValue(Keys.IsWorkingOffline.ToString(), value);
            }
        }

        /// <summary>
        /// The enum member names are the stored keys, so renaming a member orphans any value
        /// already saved under the old name.
        /// </summary>
        private enum Keys
        {
            CanShowRegistrationReminders,
            LastRegistrationPromptDateTime,
            WSRequestMaxRetries,
            WSRequestMaxRetryDelayMs,
            IsWorkingOffline
        }

        /// <summary>
        /// Registration reminders are allowed and offline mode is off unless the stored options say
        /// otherwise.
        /// </summary>
        private static class Defaults
        {
            public const bool CanShowRegistrationReminders = true;
            public const int WSRequestMaxRetries = 3;
            public const int WSRequestMaxRetryDelayMs = 2000;
            public const bool IsWorkingOffline = false;
        }
    }
}
