namespace WelroLio.Capsure.UI
{
    /// <summary>
    /// Names of the settings screen's bound properties, as PropertyChanged events carry them.
    /// </summary>
    public static class SyncSettingsViewModelProperties
    {
        /// <summary>
        /// Listeners compare this by ordinal string equality, so it must match the raised name.
        /// </summary>
        public const string ExportMatchesStatus = "ExportMatchesStatus";
    }
}
