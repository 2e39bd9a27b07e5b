using System.Collections.Generic;

namespace WelroLio.Core.ColorObjects
{
    public class ColorList : List<Color>, IColorList
    {
        public ColorList(IEnumerable<Color> colors)
            : base(colors)
        {
        }
    }
}
