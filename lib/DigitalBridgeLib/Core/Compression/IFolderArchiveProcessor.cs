namespace WelroLio.Core.Compression
{
    /// <summary>
    /// Prunes a folder's record before it is archived.
    /// </summary>
    public interface IFolderArchiveProcessor
    {
        void ProcessForCompress(FolderRecord topLevelFolder);
    }
}
