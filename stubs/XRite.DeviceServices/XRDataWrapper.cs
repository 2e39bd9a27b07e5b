// Stand-in for the X-Rite Device Services SDK: data sent to or received from the simulated device.
using System.Collections.Generic;
using System.IO;

namespace XRite.DeviceServices
{
    public class XRDataWrapper : IXRDataWrapper
    {
        private readonly byte[] _bytes;
        private readonly IList<IXRDataWrapper> _array;
        private readonly IDictionary<string, string> _dictionary;

        /// <summary>
        /// Reads the bytes of the file.
        /// </summary>
        public XRDataWrapper(string filePath)
            : this(File.ReadAllBytes(filePath))
        {
        }

        internal XRDataWrapper(byte[] bytes)
        {
            _bytes = bytes;
        }

        internal XRDataWrapper(IList<IXRDataWrapper> array)
        {
            _array = array;
        }

        internal XRDataWrapper(IDictionary<string, string> dictionary)
        {
            _dictionary = dictionary;
        }

        public byte[] GetBytes()
        {
            return _bytes == null ? null : (byte[])_bytes.Clone();
        }

        public IXRDataWrapper CopyToArray()
        {
            return _array == null ? null : new XRDataWrapper(new List<IXRDataWrapper>(_array));
        }

        public int Count
        {
            get { return _array == null ? 0 : _array.Count; }
        }

        public IXRDataWrapper GetDictionaryValue(int index)
        {
            return _array[index];
        }

        public IDictionary<string, string> StringValueDictionary
        {
            get { return _dictionary; }
        }

        public void Dispose()
        {
            // managed data: nothing to release
        }
    }
}
