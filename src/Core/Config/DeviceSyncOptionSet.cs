/*
 * Reads and writes one device's sync options in an options store shared by all devices, keeping
 * each device's values apart by prefixing every key with its device ID. The sync-all flag and last
 * sync date go straight to the store on each get and set. The fan deck selection is cached in a
 * list instead: it is filled from the store on first read or by InitFanDecksSelectedToSync, edited
 * in memory, and written back only when SetFanDecksSelectedToSync runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;

namespace WelroLio.Capsure.Core.Config
{
    public class DeviceSyncOptionSet : IDeviceSyncOptionSet
    {
        private readonly OptionsData _optionsData;

        /// <summary>
        /// Null until first read or init; callers edit this list in place, and their edits reach
        /// the store only through SetFanDecksSelectedToSync.
        /// </summary>
        private List<NamedIdentifiedObject> _fanDecksSelectedToSync;

        public DeviceSyncOptionSet(string deviceId, OptionsData optionsData)
        {
            DeviceId = deviceId;
            _optionsData = optionsData;
        }

        private string DeviceId { get; set; }

        public override string ToString()
        {
            return DeviceId;
        }

        public List<NamedIdentifiedObject> FanDecksSelectedToSync
        {
            get
            {
                // make sure we've read the list saved (collected) in the model at startup
                if (_fanDecksSelectedToSync == null)
                {
                    InitFanDecksSelectedToSync();
                }

                return _fanDecksSelectedToSync;
            }
        }

        public bool IsFanDeckSelectedToSync(string fanDeckId)
        {
            // Matches on ObjectId only, so an entry with the same ID but a different name still
            // counts as selected.
            return FanDecksSelectedToSync.Count(fanDeckSelectedToSync => fanDeckSelectedToSync.ObjectId == fanDeckId) > 0;
        }

        public void InitFanDecksSelectedToSync()
        {
            if (_fanDecksSelectedToSync == null)
            {
                _fanDecksSelectedToSync = new List<NamedIdentifiedObject>();
            }

            // NOTE - collect (clear then add) since this happens in a loop at startup to read ALL devices options
            _fanDecksSelectedToSync.Clear();
            // With no saved value the list ends up empty; the stored entries are added into the
            // existing list, so references handed out earlier see the new contents.
            _fanDecksSelectedToSync.AddRange(_optionsData.GetValue(GetKey(Keys.FanDecksSelectedToSync.ToString()), GetDefaultFanDecksSelectedToSync()));
        }

        private static NamedIdentifiedObject[] GetDefaultFanDecksSelectedToSync()
        {
            return new NamedIdentifiedObject[0];
        }

        public void SetFanDecksSelectedToSync()
        {
            // IF we're syncing all of them, then never set them selected, in order to have all new fandecks turned on for that device
            if (ShouldSyncAllFanDecks && _fanDecksSelectedToSync != null)
            {
                _fanDecksSelectedToSync.Clear();
            }

            // A list that was never read or initialised is written as an empty array.
            _optionsData.SetValue(GetKey(Keys.FanDecksSelectedToSync.ToString()), _fanDecksSelectedToSync == null ? GetDefaultFanDecksSelectedToSync() : _fanDecksSelectedToSync.ToArray());
        }

        public bool ShouldSyncAllFanDecks
        {
            get
            {
                // Defaults to true, so a device with no stored value syncs every fan deck.
                return _optionsData.GetValue(GetKey(Keys.ShouldSyncAllFanDecks.ToString()), Defaults.ShouldSyncAllFanDecks);
            }
            set
            {
                _optionsData.SetValue(GetKey(Keys.ShouldSyncAllFanDecks.ToString()), value);
            }
        }

        public DateTime LastSuccessfulSyncDateTime
        {
            get
            {
                // DateTime.MinValue is what a device with no recorded successful sync reads as.
                return _optionsData.GetValue(GetKey(Keys.LastSuccessfulSyncDateTime.ToString()), DateTime.MinValue);
            }
            set
            {
                _optionsData.SetValue(GetKey(Keys.LastSuccessfulSyncDateTime.ToString()), value);
            }
        }

        private string GetKey(string key)
        {
            // For device ID abc, the date is stored under abc_LastSuccessfulSyncDateTime,
            // alongside the app-wide keys in the same store.
            return string.Format("{0}_{1}", DeviceId, key);
        }

        private enum Keys
        {
            FanDecksSelectedToSync,
            ShouldSyncAllFanDecks,
            LastSuccessfulSyncDateTime
        }

        private static class Defaults
        {
            public const bool ShouldSyncAllFanDecks = true;
        }
    }
}
