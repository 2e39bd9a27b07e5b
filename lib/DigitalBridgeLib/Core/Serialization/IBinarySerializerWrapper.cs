namespace WelroLio.Core.Serialization
{
    public interface IBinarySerializerWrapper<T>
    {
        T ReadFromFile(string filePath);

        void WriteToFile(string filePath, T value);
    }
}
