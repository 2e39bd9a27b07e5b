using System;
using System.Collections.Generic;
using WelroLio.Core.ColorObjects;


namespace WelroLio.Capsure.Core.Config
{
    /// <summary>
    /// A set of sync UI settings for a single device.
    /// </summary>
    /// <remarks>
    /// <para>Since most of the syncing options are user preferences (stored with the User), this
    /// represents the consolidation of the user-preference settings and the device-specific settings
    /// that control whether the current device should sync all files or just a subset.</para>
    /// </remarks>
    public interface IDeviceSyncOptionSet
    {
        /// <summary>
        /// List of Fan Decks to download to the device.  Only used when <see cref="ShouldSyncAllFanDecks"/> is false.
        /// </summary>
        List<NamedIdentifiedObject> FanDecksSelectedToSync { get; }

        /// <summary>
        /// Returns whether the specified fan deck should be synced to a device.
        /// </summary>
        /// <param name="fanDeckId">The fan deck id.</param>
        /// <returns>True if the fan deck should be synced; false otherwise.</returns>
        Boolean IsFanDeckSelectedToSync(string fanDeckId);

        /// <summary>
        /// Reads the list of fan decks that should be synced to the device and saves them.
        /// </summary>
        /// <remarks>This should only be called when there is an active device.</remarks>
        void InitFanDecksSelectedToSync();

        /// <summary>
        /// Stores the selected fan deck list with the model instance's collection.
        /// </summary>
        void SetFanDecksSelectedToSync();

        /// <summary>
        /// Gets or sets a value indicating whether [sync all fan decks].
        /// </summary>
        /// <value><c>true</c> if [sync all fan decks]; otherwise, <c>false</c>.</value>
        Boolean ShouldSyncAllFanDecks { get; set; }

        /// <summary>
        /// Most recent date/time that sync ran successfully on the device.
        /// </summary>
        DateTime LastSuccessfulSyncDateTime { get; set; }
    }
}
