// Stand-in for the X-Rite Device Services SDK: the measurements stored on the simulated device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace XRite.DeviceServices
{
    public class XRMeasurementSetWrapper : IXRMeasurementSetWrapper
    {
        private readonly IList<SimulatedMeasurement> _measurements;

        internal XRMeasurementSetWrapper(IList<SimulatedMeasurement> measurements, int spectralStartWavelength, int spectralInterval)
        {
            _measurements = measurements;
            SpectralStartWavelength = spectralStartWavelength;
            SpectralInterval = spectralInterval;
        }

        public int NumberOfMeasurements
        {
            get { return _measurements.Count; }
        }

        public int SpectralStartWavelength { get; private set; }

        public int SpectralInterval { get; private set; }

        public string GetName(int index)
        {
            return _measurements[index].Name ?? String.Empty;
        }

        public double[] GetLab(int index)
        {
            return ParseValues(_measurements[index].Lab);
        }

        public double[] GetSpectralValues(int index)
        {
            return ParseValues(_measurements[index].Spectral);
        }

        public string GetBridgeColorName(int index)
        {
            return _measurements[index].BridgeColorName ?? String.Empty;
        }

        public string GetBridgeDeviceFileId(int index)
        {
            return _measurements[index].BridgeDeviceFileId ?? String.Empty;
        }

        public string GetAudioFileName(int index)
        {
            return _measurements[index].AudioFile ?? String.Empty;
        }

        internal XRMeasurementSetWrapper Copy()
        {
            return new XRMeasurementSetWrapper(_measurements, SpectralStartWavelength, SpectralInterval);
        }

        public void Dispose()
        {
            // managed data: nothing to release
        }

        private static double[] ParseValues(string values)
        {
            if (String.IsNullOrWhiteSpace(values))
                return null;

            return values.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                         .Select(v => Double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
