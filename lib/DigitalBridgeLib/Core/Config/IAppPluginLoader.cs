/*
 * Loads a plug-in, required or optional, by its marked interface type.
 */
namespace WelroLio.Core.Config
{
    public interface IAppPluginLoader
    {
        T LoadSinglePluginInstance<T>() where T : class;

        T LoadSingleOptionalPluginInstance<T>() where T : class;
    }
}
