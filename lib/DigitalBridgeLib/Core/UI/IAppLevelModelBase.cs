namespace WelroLio.Core.UI
{
    public interface IAppLevelModelBase
    {
        string Title { get; }
    }
}
