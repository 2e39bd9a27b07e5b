using System;
using System.Collections.Generic;
using System.Linq;

namespace WelroLio.Core.Utility
{
    /// <summary>
    /// Typed access to the values of an enum.
    /// </summary>
    public static class Enum<T> where T : struct
    {
        public static IEnumerable<T> GetValues()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static T Parse(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
