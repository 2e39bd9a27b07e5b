using System.Globalization;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class CultureConverter : ICultureConverter
    {
        public double ToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
