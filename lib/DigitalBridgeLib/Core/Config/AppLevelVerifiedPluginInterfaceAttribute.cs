using System;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Marks an interface whose implementation the app loads as a plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false)]
    public sealed class AppLevelVerifiedPluginInterfaceAttribute : Attribute
    {
        public AppLevelVerifiedPluginInterfaceAttribute(bool isSingleInstance)
        {
            IsSingleInstance = isSingleInstance;
        }

        public bool IsSingleInstance { get; private set; }
    }
}
