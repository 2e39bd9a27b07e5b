using System;

namespace WelroLio.Core.Utility
{
    public interface IDateTimeUtility
    {
        DateTime Now { get; }
    }
}
