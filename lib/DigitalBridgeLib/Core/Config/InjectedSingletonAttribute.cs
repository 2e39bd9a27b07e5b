using System;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// Marks a class of which the injection container keeps one instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class InjectedSingletonAttribute : Attribute
    {
    }
}
