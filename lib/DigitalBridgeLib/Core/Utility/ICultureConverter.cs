namespace WelroLio.Core.Utility
{
    public interface ICultureConverter
    {
        /// <summary>
        /// Reads a number written in the invariant culture, as devices and files write them.
        /// </summary>
        double ToDouble(string value);
    }
}
