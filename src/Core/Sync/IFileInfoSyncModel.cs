namespace WelroLio.Capsure.Core.Sync
{
    /// <summary>
    /// Declares no members of its own; all of its members come from IFileInfoSyncModelBase.
    /// </summary>
    public interface IFileInfoSyncModel : IFileInfoSyncModelBase
    {
    }
}
