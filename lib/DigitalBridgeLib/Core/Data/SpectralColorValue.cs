/*
 * Holds spectral reflectance with its wavelength grid: value i lies at StartWavelength + i ×
 * WavelengthIncrement, so start 400 with increment 10 puts Values[3] at 430.
 */
namespace WelroLio.Core.Data
{
    /// <summary>
    /// Reflectance values (0..1) at evenly spaced wavelengths.
    /// </summary>
    public class SpectralColorValue : ColorValue
    {
        public SpectralColorValue(int startWavelength, int wavelengthIncrement, double[] values)
        {
            StartWavelength = startWavelength;
            WavelengthIncrement = wavelengthIncrement;
            Values = values;
        }

        public int StartWavelength { get; private set; }

        public int WavelengthIncrement { get; private set; }

        public double[] Values { get; private set; }
    }
}
