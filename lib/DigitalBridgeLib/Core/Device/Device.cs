using System;
using System.Globalization;
using XRite.DeviceServices;

namespace WelroLio.Core.Device
{
    /// <summary>
    /// A device of XRD, created by the device center.
    /// </summary>
    public class Device : IDevice
    {
        public Device(SimulatedDevice xrDevice)
        {
            XRDevice = xrDevice;
            Branding = new DeviceBranding(xrDevice.SupportsFileSynchronization);
        }

        public SimulatedDevice XRDevice { get; private set; }

        public string DeviceId
        {
            get { return XRDevice.DeviceId; }
        }

        public string Name
        {
            get { return XRDevice.Name; }
        }

        public string ChipId
        {
            get { return XRDevice.ChipId; }
        }

        public string DisplayName
        {
            get { return XRDevice.ModelNumber; }
        }

        public string SerialNumber
        {
            get { return XRDevice.SerialNumber; }
        }

        public string ModelNumber
        {
            get { return XRDevice.ModelNumber; }
        }

        public string FirmwareVersionDescription
        {
            get { return XRDevice.FirmwareVersion; }
        }

        public DeviceBranding Branding { get; private set; }

        /// <summary>
        /// Whether the device is there as the app has heard so far (set by the device center on the UI dispatcher).
        /// </summary>
        public bool IsAvailableToApplication { get; internal set; }

        public bool IsCalibrating
        {
            get { return XRDevice.IsCalibrating; }
        }

        public int? GetAttributeIntValue(string attributeName)
        {
            int value;
            return Int32.TryParse(XRDevice.GetAttributeValue(attributeName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }
    }
}
