using System.Collections.Generic;
using WelroLio.Core.ColorObjects;
using XRite.DeviceServices;

namespace WelroLio.Core.ColorObjectSupport
{
    public interface IMeasurementSetToColorConverter
    {
        IEnumerable<Color> Convert(IXRMeasurementSetWrapper measurementSet, string deviceModelNumber, string deviceSerialNumber);
    }
}
