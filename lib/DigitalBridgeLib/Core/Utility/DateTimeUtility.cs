using System;
using WelroLio.Core.Config;

namespace WelroLio.Core.Utility
{
    [InjectedSingleton]
    public class DateTimeUtility : IDateTimeUtility
    {
        public DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
