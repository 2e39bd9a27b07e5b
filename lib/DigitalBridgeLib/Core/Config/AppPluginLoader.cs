/*
 * Loads a plug-in through the injection container, accepting only types marked with
 * AppLevelVerifiedPluginInterfaceAttribute. The required form throws when nothing implements the
 * type, and the optional form returns null instead.
 */
using System;
using System.Reflection;
using log4net;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Loads the implementation of a plug-in interface from the app's assemblies.
    /// </summary>
    [InjectedSingleton]
    public class AppPluginLoader : IAppPluginLoader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public T LoadSinglePluginInstance<T>() where T : class
        {
            var plugin = LoadSingleOptionalPluginInstance<T>();
            if (plugin == null)
                throw new InvalidOperationException(string.Format("No plug-in implements {0}.", typeof(T).FullName));

            return plugin;
        }

        public T LoadSingleOptionalPluginInstance<T>() where T : class
        {
            // The check runs before any lookup, so an unmarked type fails with ArgumentException
            // even if some class implements it.
            if (!Attribute.IsDefined(typeof(T), typeof(AppLevelVerifiedPluginInterfaceAttribute)))
                throw new ArgumentException(string.Format("{0} is not a plug-in interface.", typeof(T).FullName));

            // CanResolve looks for an implementing class without creating one, so an absent
            // optional plug-in is only logged at info level.
            if (!InjectionContainer.CanResolve(typeof(T)))
            {
                Log.InfoFormat("No optional plug-in implements {0}.", typeof(T).Name);
                return null;
            }

            return InjectionContainer.GetInstance<T>();
        }
    }
}
