/*
 * Exposes the app's display title to whoever shows it.
 */
namespace WelroLio.Core.Config
{
    public interface IAppLevelModelBase
    {
        string Title { get; }
    }
}
