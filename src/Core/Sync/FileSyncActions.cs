namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Enumeration to contain actions sync engine can take for a file, including a variety of format/refresh combinations.
    /// </summary>
    /// <seealso cref="FileSyncActionGroups"/>
    /// <seealso cref="FileSyncActionVerbs"/>
    public enum FileSyncActions
    {
        /// <summary>
        /// This file isn't supposed to go on the device.
        /// </summary>
        NoAction,

        /// <summary>
        /// This file should not go on the device, but should go on the cache.
        /// </summary>
        SyncFromOnlineToLocalCache,

        /// <summary>
        /// This file should go on device and cache.
        /// </summary>
        SyncFromOnlineToLocalCacheAndDevice,

        /// <summary>
        /// This file should go on device but not cached.
        /// </summary>
        SyncFromLocalCacheToDevice,

        /// <summary>
        /// This file should not go on the device, but should go on the cache, and should be deleted from the device if it's there.
        /// </summary>
        SyncFromOnlineToLocalCacheAndDeleteFromDevice,

        /// <summary>
        /// Corresponds to FileSyncActionVerbs.Delete, and implies that interaction with the cache (if any) was already covered by a FileSyncActions value
        /// that got this file into the cache to begin with.
        /// </summary>
        DeleteFromDevice
    }
}
