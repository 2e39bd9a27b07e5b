/*
 * Lets injected classes request instances without calling the static container.
 */
namespace WelroLio.Core.Config
{
    public interface IInjectionContainerFactory
    {
        T GetInstance<T>();
    }
}
