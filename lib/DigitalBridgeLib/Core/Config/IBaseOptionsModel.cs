namespace WelroLio.Core.Config
{
    /// <summary>
    /// A set of options kept in a file.
    /// </summary>
    public interface IBaseOptionsModel
    {
        void Load();

        void Save();
    }
}
