/*
 * Forwards instance requests to the static InjectionContainer, itself served as a singleton.
 */
namespace WelroLio.Core.Config
{
    [InjectedSingleton]
    public class InjectionContainerFactory : IInjectionContainerFactory
    {
        public T GetInstance<T>()
        {
            return InjectionContainer.GetInstance<T>();
        }
    }
}
