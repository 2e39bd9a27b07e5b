using System.Globalization;

namespace WelroLio.Core.Config
{
    public interface ICultureUtility
    {
        CultureInfo CurrentThreadCulture { get; }

        /// <summary>
        /// The two-letter language of the current UI culture, e.g. "en".
        /// </summary>
        string CurrentCultureAbbreviation { get; }
    }
}
