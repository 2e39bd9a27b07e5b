using System.IO;
using System.Xml.Serialization;

namespace WelroLio.Core.Serialization
{
    public class XmlSerializerWrapper<T> : IXmlSerializerWrapper<T>
    {
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));

        public T ReadFromFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)_serializer.Deserialize(stream);
            }
        }

        public void WriteToFile(string filePath, T value)
        {
            using (var stream = File.Create(filePath))
            {
                _serializer.Serialize(stream, value);
            }
        }
    }
}
