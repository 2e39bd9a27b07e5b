// Stand-in for the X-Rite Device Services SDK: the state of the simulated CAPSURE, kept as device.xml in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace XRite.DeviceServices
{
    [XmlRoot("Device")]
    public class SimulatedDeviceState
    {
        public const string FileName = "device.xml";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SimulatedDeviceState));

        /// <summary>The device's ID, e.g. "CAP-0001".</summary>
        public string DeviceId;
        /// <summary>Chip ID as the device reports it, 16 characters, e.g. "AB0123456789ABCD".</summary>
        public string ChipId;
        public string SerialNumber;
        public string ModelNumber = "CAPSURE";
        public string FirmwareVersion;
        public bool SupportsFileSynchronization = true;
        public bool IsCalibrating;

        /// <summary>Bytes; the free disk space is this less the bytes of the files.</summary>
        public long DiskSize = 64 * 1024 * 1024;

        /// <summary>Last value set by SetClock.</summary>
        public DateTime Clock;

        /// <summary>Set by BeginSync, cleared by EndSync.</summary>
        public bool IsScreenLocked;

        /// <summary>Name of the image file set by SetSyncImage in the device folder.</summary>
        public string SyncImageFile;

        /// <summary>DeviceFileID set by SetPreferredFandeck.</summary>
        public string PreferredFandeck;

        public int SpectralStartWavelength = 400;
        public int SpectralInterval = 10;

        /// <summary>The arguments of the last SetDeltaE.</summary>
        [XmlArrayItem("Value")] public List<SimulatedDeviceValue> DeltaE = new List<SimulatedDeviceValue>();

        [XmlArrayItem("File")] public List<SimulatedDeviceFile> Files = new List<SimulatedDeviceFile>();

        [XmlArrayItem("Measurement")] public List<SimulatedMeasurement> Measurements = new List<SimulatedMeasurement>();

        public static SimulatedDeviceState Load(string folder)
        {
            using (var stream = File.OpenRead(Path.Combine(folder, FileName)))
                return (SimulatedDeviceState)Serializer.Deserialize(stream);
        }

        public void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, FileName)))
                Serializer.Serialize(stream, this);
        }
    }
}
