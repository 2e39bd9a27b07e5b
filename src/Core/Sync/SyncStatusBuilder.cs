/*
 * Turns a last sync time into a status line relative to a comparison time: never, today, yesterday
 * or a whole number of days ago.
 */
using System;
using WelroLio.Capsure.Properties;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Sync {
    [InjectedSingleton]
    public class SyncStatusBuilder : ISyncStatusBuilder {
        public string BuildStatus(DateTime lastSyncDateTime) {
            return BuildStatus(DateTime.Now, lastSyncDateTime);
        }

        public string BuildStatus(DateTime comparisonTime, DateTime lastSyncDateTime) {
            // DateTime.MinValue marks a device that has never synced.
            if (lastSyncDateTime == DateTime.MinValue) {
                return Resources.SyncStatusBuilder_NeverSynchedStatus;
            }

            DateTime todayMidnight = new DateTime(comparisonTime.Year, comparisonTime.Month, comparisonTime.Day, 0, 0, 0);
            DateTime yesterdayMidnight = todayMidnight.AddDays(-1);

            if (lastSyncDateTime > todayMidnight) {
                return String.Format(Resources.SyncStatusBuilder_Today, lastSyncDateTime.ToShortTimeString());
            }

            if (lastSyncDateTime > yesterdayMidnight) {
                return String.Format(Resources.SyncStatusBuilder_Yesterday, lastSyncDateTime.ToShortTimeString());
            }

            // Counts calendar days between midnights: a sync at 18:00 three days before a
            // comparison at 15:00 gives 3, not 2. A sync exactly at today's midnight fails the
            // strict greater-than test and shows as yesterday.
            TimeSpan timeSpan = todayMidnight.Subtract(lastSyncDateTime.Date);

            return String.Format(Resources.SyncStatusBuilder_XDaysAgo, timeSpan.Days, lastSyncDateTime.ToShortTimeString());
        }
    }
}
