using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelroLio.Core.Serialization
{
    public class BinarySerializerWrapper<T> : IBinarySerializerWrapper<T>
    {
        public T ReadFromFile(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        public void WriteToFile(string filePath, T value)
        {
            using (var stream = File.Create(filePath))
            {
                new BinaryFormatter().Serialize(stream, value);
            }
        }
    }
}
