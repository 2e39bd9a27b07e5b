/*
 * Holds the sync app's title text and the three file types, fan decks, measurement screens and
 * welcome screens, treated as archived.
 */
using System.Collections.Generic;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core
{
    public static class CapsureConstants
    {
        public const string CapsureSyncUtilityTitle = "CAPSURE Sync";

        public static readonly List<FileTypes> ArchivedFileTypes = new List<FileTypes>
        {
            FileTypes.Fandeck,
            FileTypes.MeasurementScreen,
            FileTypes.WelcomeScreen
        };
    }
}
