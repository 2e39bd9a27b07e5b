namespace WelroLio.Core.Serialization
{
    public interface IXmlSerializerWrapper<T>
    {
        T ReadFromFile(string filePath);

        void WriteToFile(string filePath, T value);
    }
}
