using System.Globalization;
using System.Threading;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class CultureUtility : ICultureUtility
    {
        public CultureInfo CurrentThreadCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }

        public string CurrentCultureAbbreviation
        {
            get { return CurrentThreadCulture.TwoLetterISOLanguageName; }
        }
    }
}
