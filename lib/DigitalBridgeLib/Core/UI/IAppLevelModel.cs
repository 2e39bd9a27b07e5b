namespace WelroLio.Core.UI
{
    public interface IAppLevelModel : IAppLevelModelBase
    {
    }
}
