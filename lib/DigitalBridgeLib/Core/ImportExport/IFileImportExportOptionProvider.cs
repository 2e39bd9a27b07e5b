namespace WelroLio.Core.ImportExport
{
    public interface IFileImportExportOptionProvider
    {
        /// <summary>
        /// Returns a file dialog filter for one file type, e.g. "CxF Files (*.cxf)|*.cxf".
        /// </summary>
        string GetFileTypeFilter(string description, string extension);
    }
}
