using System;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Names the interface that the injection container resolves to the marked class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ImplementsInjectionInterfaceAttribute : Attribute
    {
        public ImplementsInjectionInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; private set; }
    }
}
