using System.Reflection;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// App-wide facts: its title is the product name of the program that started.
    /// </summary>
    [InjectedSingleton]
    public class AppLevelModel : IAppLevelModel
    {
        public string Title
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                var product = entryAssembly == null ? null
                    : (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(entryAssembly, typeof(AssemblyProductAttribute));
                return product != null ? product.Product : "CAPSURE Sync";
            }
        }
    }
}
