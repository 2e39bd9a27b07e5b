namespace WelroLio.Core.UI
{
    /// <summary>
    /// The outcome of a file-save dialog.
    /// </summary>
    public class FileSaveDialogResult
    {
        public FileSaveDialogResult(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// The full path the user chose, or null if the dialog was cancelled.
        /// </summary>
        public string FilePath { get; private set; }
    }
}
