namespace WelroLio.Core.Data
{
    /// <summary>
    /// CIE L*a*b* values (D50 illuminant, 2 degree observer).
    /// </summary>
    public class LabColorValue : ColorValue
    {
        public LabColorValue(double l, double a, double b)
        {
            L = l;
            A = a;
            B = b;
        }

        public double L { get; private set; }

        public double A { get; private set; }

        public double B { get; private set; }
    }
}
