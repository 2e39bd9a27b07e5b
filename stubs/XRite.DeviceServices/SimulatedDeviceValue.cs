// Stand-in for the X-Rite Device Services SDK: a named value kept by the simulated device (device.xml).
using System.Xml.Serialization;

namespace XRite.DeviceServices
{
    public class SimulatedDeviceValue
    {
        [XmlAttribute] public string Name;

        [XmlAttribute] public string Value;
    }
}
