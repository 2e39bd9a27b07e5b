using System.Collections.Generic;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Config;
using WelroLio.Core.Data;
using XRite.DeviceServices;

namespace WelroLio.Core.ColorObjectSupport
{
    [InjectedSingleton]
    public class MeasurementSetToColorConverter : IMeasurementSetToColorConverter
    {
        private const string DefaultNameFormat = "Measurement {0}";

        /// <summary>
        /// Converts each measurement of the set to a color holding its measured values (tagged with the measuring
        /// device) and what the device reported: matched fan deck color and file, audio tag, index.
        /// The set may be disposed once this returns.
        /// </summary>
        public IEnumerable<Color> Convert(IXRMeasurementSetWrapper measurementSet, string deviceModelNumber, string deviceSerialNumber)
        {
            var colors = new List<Color>();
            for (var index = 0; index < measurementSet.NumberOfMeasurements; index++)
            {
                var color = new Color
                            {
                                MeasurementIndex = index,
                                MeasurementBridgeColorName = measurementSet.GetBridgeColorName(index),
                                MeasurementBridgeDeviceFileId = measurementSet.GetBridgeDeviceFileId(index),
                                MeasurementAudioDeviceFileName = measurementSet.GetAudioFileName(index)
                            };

                var name = measurementSet.GetName(index);
                color.Name = string.IsNullOrEmpty(name) ? string.Format(DefaultNameFormat, index + 1) : name;

                var lab = measurementSet.GetLab(index);
                if (lab != null && lab.Length == 3)
                {
                    AddColorValue(color, new LabColorValue(lab[0], lab[1], lab[2]), deviceModelNumber, deviceSerialNumber);
                }

                var spectralValues = measurementSet.GetSpectralValues(index);
                if (spectralValues != null && spectralValues.Length > 0)
                {
                    AddColorValue(color, new SpectralColorValue(measurementSet.SpectralStartWavelength, measurementSet.SpectralInterval, spectralValues),
                                  deviceModelNumber, deviceSerialNumber);
                }

                colors.Add(color);
            }

            return colors;
        }

        private static void AddColorValue(Color color, ColorValue colorValue, string deviceModelNumber, string deviceSerialNumber)
        {
            colorValue.DeviceModel = deviceModelNumber;
            colorValue.DeviceSerialNumber = deviceSerialNumber;
            color.ColorValues.Add(colorValue);
        }
    }
}
