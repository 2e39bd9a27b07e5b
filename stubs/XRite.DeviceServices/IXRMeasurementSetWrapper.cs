// Stand-in for the X-Rite Device Services SDK: the measurements stored on a device.
using System;

namespace XRite.DeviceServices
{
    /// <summary>
    /// The measurements of a device, addressed by index 0 .. NumberOfMeasurements - 1 (the index that
    /// GetMeasurementImageAtIndex takes as its "index" argument).
    /// </summary>
    public interface IXRMeasurementSetWrapper : IDisposable
    {
        int NumberOfMeasurements { get; }

        /// <summary>Wavelength in nm of the first spectral value.</summary>
        int SpectralStartWavelength { get; }

        /// <summary>Distance in nm between two spectral values.</summary>
        int SpectralInterval { get; }

        /// <summary>The name the measurement was saved under.</summary>
        string GetName(int index);

        /// <summary>L*, a*, b* (D50, 2°), or null when the measurement has none.</summary>
        double[] GetLab(int index);

        /// <summary>Reflectance values (0..1) from <see cref="SpectralStartWavelength"/>, or null when the measurement has none.</summary>
        double[] GetSpectralValues(int index);

        /// <summary>The name of the fandeck colour the device matched, or empty.</summary>
        string GetBridgeColorName(int index);

        /// <summary>The DeviceFileID of the fandeck holding the matched colour, or empty.</summary>
        string GetBridgeDeviceFileId(int index);

        /// <summary>The device file name of the measurement's audio tag (Download "filename" argument), or empty.</summary>
        string GetAudioFileName(int index);
    }
}
