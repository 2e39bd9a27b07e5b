/*
 * Exposes the current thread's UI culture and its two-letter ISO language code through an
 * injectable singleton.
 */
using System.Globalization;
using System.Threading;

namespace WelroLio.Core.Config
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
