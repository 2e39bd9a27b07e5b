using System.Collections.Generic;

namespace WelroLio.Core.ColorObjects
{
    /// <summary>
    /// The ordered colors of a palette.
    /// </summary>
    public interface IColorList : IList<Color>
    {
    }
}
