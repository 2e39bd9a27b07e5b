// Stand-in for the X-Rite Device Services SDK: a file on the simulated device (device.xml); its bytes are
// files/<DeviceFileID>.bin in the device folder.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XRite.DeviceServices
{
    public class SimulatedDeviceFile
    {
        [XmlAttribute] public string DeviceFileID;

        /// <summary>Set by EnableFandeck.</summary>
        [XmlAttribute] public bool Enabled;

        /// <summary>The arguments of its Upload (FileID, FileType, Description, SKU, VersionString, VersionDate, FileURL...), answered by GetFiles.</summary>
        [XmlElement("Info")] public List<SimulatedDeviceValue> Info = new List<SimulatedDeviceValue>();
    }
}
