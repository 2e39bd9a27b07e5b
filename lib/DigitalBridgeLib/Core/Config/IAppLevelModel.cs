/*
 * Adds nothing to IAppLevelModelBase; the app-level model is resolved under this interface.
 */
namespace WelroLio.Core.Config
{
    public interface IAppLevelModel : IAppLevelModelBase
    {
    }
}
