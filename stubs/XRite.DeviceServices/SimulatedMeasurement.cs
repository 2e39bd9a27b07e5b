// Stand-in for the X-Rite Device Services SDK: one measurement stored on the simulated device (device.xml).
using System.Xml.Serialization;

namespace XRite.DeviceServices
{
    public class SimulatedMeasurement
    {
        [XmlAttribute] public string Name;

        /// <summary>"L a b", invariant culture, space-separated.</summary>
        [XmlAttribute] public string Lab;

        /// <summary>Reflectances from SpectralStartWavelength, invariant culture, space-separated.</summary>
        [XmlAttribute] public string Spectral;

        [XmlAttribute] public string BridgeColorName;

        [XmlAttribute] public string BridgeDeviceFileId;

        /// <summary>Name of the audio tag file in the device folder.</summary>
        [XmlAttribute] public string AudioFile;

        /// <summary>Name of the image file (100 x 100 pixels, RGB565 little-endian, 20000 bytes) in the device folder.</summary>
        [XmlAttribute] public string ImageFile;
    }
}
