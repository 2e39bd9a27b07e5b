// Stand-in for the X-Rite Device Services SDK: data sent to or received from a device.
using System;
using System.Collections.Generic;

namespace XRite.DeviceServices
{
    /// <summary>
    /// Holds bytes, an array of values or a dictionary of strings.
    /// </summary>
    public interface IXRDataWrapper : IDisposable
    {
        /// <summary>A copy of the bytes, or null when this is no byte data.</summary>
        byte[] GetBytes();

        /// <summary>A copy of the array, or null when this is no array.</summary>
        IXRDataWrapper CopyToArray();

        /// <summary>The number of values of an array.</summary>
        int Count { get; }

        /// <summary>The dictionary value at <paramref name="index"/> of an array.</summary>
        IXRDataWrapper GetDictionaryValue(int index);

        /// <summary>The strings of a dictionary, or null when this is no dictionary.</summary>
        IDictionary<string, string> StringValueDictionary { get; }
    }
}
