using WelroLio.Core.Config;

namespace WelroLio.Core.ImportExport
{
    [InjectedSingleton]
    public class FileImportExportOptionProvider : IFileImportExportOptionProvider
    {
        public string GetFileTypeFilter(string description, string extension)
        {
            var pattern = "*" + (extension.StartsWith(".") ? extension : "." + extension);
            return string.Format("{0} ({1})|{1}", description, pattern);
        }
    }
}
