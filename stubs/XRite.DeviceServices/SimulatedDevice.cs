// Stand-in for the X-Rite Device Services SDK: ONE simulated CAPSURE device, and the device centre's view of it.
// The device's state lives in a folder: device.xml (SimulatedDeviceState), files/<DeviceFileID>.bin (the bytes of
// the files on it), and the measurements' audio and image files. Connect(folder) and Remove() connect and remove
// it, each reported through DeviceChanged; Start() connects the folder named by CAPSURE_DEVICE_FOLDER when it exists.
// Commands run one after another on a worker thread and are answered from and into that state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace XRite.DeviceServices
{
    public class SimulatedDevice
    {
        #region Constants

        public const string FolderVariable = "CAPSURE_DEVICE_FOLDER";

        public const string UnknownCommandCode = "UnknownCommand";
        public const string InvalidArgumentCode = "InvalidArgument";
        public const string FileNotFoundCode = "FileNotFound";
        public const string DiskFullCode = "DiskFull";
        public const string TimeoutCode = "Timeout";

        private const int RebootMilliseconds = 500;
        private const string FreeDiskSpaceAttributeName = "FreeDiskSpace";
        private const string FilesFolderName = "files";
        private const string SyncImageFileName = "syncimage.bmp";
        private const string DeviceFileIdKey = "DeviceFileID";
        private const string FileIdKey = "FileID";
        private const string FileTypeKey = "FileType";
        private const string ByteLengthKey = "ByteLength";

        #endregion

        #region Fields

        private static readonly object ConnectionLock = new object();
        private static SimulatedDevice _rebootingDevice;

        private readonly object _stateLock = new object();
        private readonly object _commandLock = new object();
        private readonly SimulatedDeviceState _state;
        private Task _lastCommand = Task.FromResult(0);
        private readonly ManualResetEventSlim _rebooted = new ManualResetEventSlim(true);
        private volatile bool _isRebooting;

        #endregion

        public static event Action<SimulatedDevice, XRDeviceCenterDeviceChangeType> DeviceChanged;

        private SimulatedDevice(string folder)
        {
            Folder = folder;
            _state = SimulatedDeviceState.Load(folder);
        }

        #region Connection

        /// <summary>
        /// The connected device, or null.
        /// </summary>
        public static SimulatedDevice Connected { get; private set; }

        /// <summary>
        /// Connects the device of the folder named by CAPSURE_DEVICE_FOLDER, if no device is connected and that folder exists.
        /// </summary>
        public static void Start()
        {
            var folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (Connected == null && !String.IsNullOrEmpty(folder) && Directory.Exists(folder))
                Connect(folder);
        }

        /// <summary>
        /// Removes the connected device, if any, and connects the device whose state is in <paramref name="folder"/>.
        /// </summary>
        public static SimulatedDevice Connect(string folder)
        {
            Remove();
            var device = new SimulatedDevice(Path.GetFullPath(folder));
            ChangeConnection(device, true);
            return device;
        }

        /// <summary>
        /// Removes the connected device, if any.
        /// </summary>
        public static void Remove()
        {
            // a device removed while it reboots does not come back
            lock (ConnectionLock)
                _rebootingDevice = null;

            var device = Connected;
            if (device != null)
                ChangeConnection(device, false);
        }

        private static void ChangeConnection(SimulatedDevice device, bool isConnected)
        {
            lock (ConnectionLock)
            {
                if (isConnected ? Connected != null : Connected != device)
                    return;
                Connected = isConnected ? device : null;
            }

            XRLogWrapper.Write(XRLogLevel.LOG_INFO, "Device [{0}] {1}.", device.Name, isConnected ? "connected" : "removed");
            RaiseDeviceChanged(device, isConnected ? XRDeviceCenterDeviceChangeType.DeviceAdded : XRDeviceCenterDeviceChangeType.DeviceRemoved);
        }

        private static void RaiseDeviceChanged(SimulatedDevice device, XRDeviceCenterDeviceChangeType changeType)
        {
            var handler = DeviceChanged;
            if (handler != null)
                handler(device, changeType);
        }

        #endregion

        #region Properties

        public string Folder { get; private set; }

        public bool IsConnected
        {
            get { return Connected == this; }
        }

        public string Name
        {
            get { return ModelNumber + " " + SerialNumber; }
        }

        public string DeviceId
        {
            get { lock (_stateLock) return _state.DeviceId; }
        }

        public string ChipId
        {
            get { lock (_stateLock) return _state.ChipId; }
        }

        public string SerialNumber
        {
            get { lock (_stateLock) return _state.SerialNumber; }
        }

        public string ModelNumber
        {
            get { lock (_stateLock) return _state.ModelNumber; }
        }

        public string FirmwareVersion
        {
            get { lock (_stateLock) return _state.FirmwareVersion; }
        }

        public bool SupportsFileSynchronization
        {
            get { lock (_stateLock) return _state.SupportsFileSynchronization; }
        }

        public bool IsCalibrating
        {
            get { lock (_stateLock) return _state.IsCalibrating; }
        }

        /// <summary>
        /// The value of the device attribute (FreeDiskSpace: bytes), or null when the device has no such attribute.
        /// </summary>
        public string GetAttributeValue(string name)
        {
            if (name != FreeDiskSpaceAttributeName)
                return null;

            lock (_stateLock)
                return GetFreeDiskSpace().ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Queues the command; <paramref name="completed"/> is called on a worker thread with the answer, or with null when the
        /// device left before the command ran. Returns false, and never calls back, when the device is not connected.
        /// </summary>
        public bool SendCommand(IXRDeviceCommandWrapper command, int timeoutMs, Action<IXRDeviceCommandResponseWrapper> completed)
        {
            if (!IsConnected && !_isRebooting)
                return false;

            var ownCommand = new XRDeviceCommandWrapper(command.Pointer, false) { DeviceNameOfResponse = Name };
            lock (_commandLock)
                _lastCommand = _lastCommand.ContinueWith(t =>
                {
                    if (ownCommand.Name == "Reboot")
                        BeginReboot();
                    completed(Run(ownCommand, timeoutMs));
                });
            return true;
        }

        /// <summary>
        /// On Reboot the device leaves and comes back, then answers it; commands sent meanwhile wait for it.
        /// </summary>
        private void BeginReboot()
        {
            _rebooted.Reset();
            _isRebooting = true;
            ChangeConnection(this, false);
            lock (ConnectionLock)
                _rebootingDevice = this;
            Task.Delay(RebootMilliseconds).ContinueWith(t =>
            {
                bool isStillRebooting;
                lock (ConnectionLock)
                {
                    isStillRebooting = _rebootingDevice == this;
                    if (isStillRebooting)
                        _rebootingDevice = null;
                }

                _isRebooting = false;
                if (isStillRebooting)
                    ChangeConnection(this, true);
                _rebooted.Set();
            });
        }

        private IXRDeviceCommandResponseWrapper Run(XRDeviceCommandWrapper command, int timeoutMs)
        {
            _rebooted.Wait();
            if (!IsConnected)
            {
                command.Dispose();
                return null;
            }

            var stopwatch = Stopwatch.StartNew();
            XRDeviceCommandResponseWrapper response;
            lock (_stateLock)
                response = Execute(command);

            if (timeoutMs > 0 && stopwatch.ElapsedMilliseconds > timeoutMs)
                response = Answer(command, TimeoutCode);

            XRLogWrapper.Write(XRLogLevel.LOG_DEBUG, "Command [{0}] on device [{1}] answered [{2}].", command.Name, Name, response.ErrorCodeString);
            if (response.IsSuccess && (command.Name == "Upload" || command.Name == "DeleteFile" || command.Name == "HiddenClean"))
                RaiseDeviceChanged(this, XRDeviceCenterDeviceChangeType.PropertyChanged);
            return response;
        }

        private XRDeviceCommandResponseWrapper Execute(XRDeviceCommandWrapper command)
        {
            switch (command.Name)
            {
                case "GetFiles":
                    return Answer(command, XRDeviceCommandResponseWrapper.SuccessCode, new XRDataWrapper(_state.Files.Select(f => (IXRDataWrapper)new XRDataWrapper(GetFileInfo(f))).ToList()));
                case "Upload":
                    return Upload(command);
                case "DeleteFile":
                    return ChangeFile(command, file =>
                    {
                        File.Delete(GetDataFilePath(file));
                        _state.Files.Remove(file);
                        if (_state.PreferredFandeck == file.DeviceFileID)
                            _state.PreferredFandeck = null;
                    });
                case "EnableFandeck":
                    return ChangeFile(command, file => file.Enabled = true);
                case "SetPreferredFandeck":
                    return ChangeFile(command, file => _state.PreferredFandeck = file.DeviceFileID);
                case "SetDeltaE":
                    _state.DeltaE = command.Arguments.Select(a => new SimulatedDeviceValue { Name = a.Key, Value = a.Value }).ToList();
                    return SaveAndAnswer(command);
                case "BeginSync":
                    _state.IsScreenLocked = true;
                    return SaveAndAnswer(command);
                case "EndSync":
                    _state.IsScreenLocked = false;
                    return SaveAndAnswer(command);
                case "SetSyncImage":
                    return SetSyncImage(command);
                case "SetClock":
                    return SetClock(command);
                case "Reboot":
                    return Answer(command, XRDeviceCommandResponseWrapper.SuccessCode);
                case "HiddenClean":
                    foreach (var file in _state.Files)
                        File.Delete(GetDataFilePath(file));
                    _state.Files.Clear();
                    _state.PreferredFandeck = null;
                    return SaveAndAnswer(command);
                case "GetMeasurements":
                    return Answer(command, XRDeviceCommandResponseWrapper.SuccessCode, null,
                                  new XRMeasurementSetWrapper(_state.Measurements.ToList(), _state.SpectralStartWavelength, _state.SpectralInterval));
                case "Download":
                    return AnswerFileBytes(command, command.GetArgumentStringValue("filename"));
                case "GetMeasurementImageAtIndex":
                    int index;
                    if (!Int32.TryParse(command.GetArgumentStringValue("index"), out index) || index < 0 || index >= _state.Measurements.Count)
                        return Answer(command, InvalidArgumentCode);
                    return AnswerFileBytes(command, _state.Measurements[index].ImageFile);
                default:
                    return Answer(command, UnknownCommandCode);
            }
        }

        private XRDeviceCommandResponseWrapper Upload(XRDeviceCommandWrapper command)
        {
            var fileId = command.GetArgumentStringValue(FileIdKey);
            var bytes = command.Data == null ? null : command.Data.GetBytes();
            if (String.IsNullOrEmpty(fileId) || String.IsNullOrEmpty(command.GetArgumentStringValue(FileTypeKey)) || bytes == null)
                return Answer(command, InvalidArgumentCode);

            // a file of the same FileID is replaced and keeps its DeviceFileID
            var file = _state.Files.FirstOrDefault(f => f.Info.Any(v => v.Name == FileIdKey && v.Value == fileId));
            if (GetFreeDiskSpace() + (file == null ? 0 : GetDataLength(file)) < bytes.Length)
                return Answer(command, DiskFullCode);

            if (file == null)
            {
                file = new SimulatedDeviceFile { DeviceFileID = GetNewDeviceFileId() };
                _state.Files.Add(file);
            }

            file.Info = command.Arguments.Where(a => a.Key != ByteLengthKey).Select(a => new SimulatedDeviceValue { Name = a.Key, Value = a.Value }).ToList();
            Directory.CreateDirectory(Path.Combine(Folder, FilesFolderName));
            File.WriteAllBytes(GetDataFilePath(file), bytes);
            return SaveAndAnswer(command);
        }

        private XRDeviceCommandResponseWrapper ChangeFile(XRDeviceCommandWrapper command, Action<SimulatedDeviceFile> change)
        {
            var deviceFileId = command.GetArgumentStringValue(DeviceFileIdKey);
            var file = _state.Files.FirstOrDefault(f => f.DeviceFileID == deviceFileId);
            if (file == null)
                return Answer(command, FileNotFoundCode);

            change(file);
            return SaveAndAnswer(command);
        }

        private XRDeviceCommandResponseWrapper SetSyncImage(XRDeviceCommandWrapper command)
        {
            var bytes = command.Data == null ? null : command.Data.GetBytes();
            if (bytes == null)
                return Answer(command, InvalidArgumentCode);

            File.WriteAllBytes(Path.Combine(Folder, SyncImageFileName), bytes);
            _state.SyncImageFile = SyncImageFileName;
            return SaveAndAnswer(command);
        }

        private XRDeviceCommandResponseWrapper SetClock(XRDeviceCommandWrapper command)
        {
            var values = new[] { "Year", "Month", "Day", "Hour", "Minute", "Second" }.Select(name =>
            {
                int value;
                return Int32.TryParse(command.GetArgumentStringValue(name), out value) ? value : -1;
            }).ToArray();

            try
            {
                _state.Clock = new DateTime(values[0], values[1], values[2], values[3], values[4], values[5]);
            }
            catch (ArgumentOutOfRangeException)
            {
                return Answer(command, InvalidArgumentCode);
            }
            return SaveAndAnswer(command);
        }

        private XRDeviceCommandResponseWrapper AnswerFileBytes(XRDeviceCommandWrapper command, string fileName)
        {
            var filePath = String.IsNullOrEmpty(fileName) ? null : Path.Combine(Folder, Path.GetFileName(fileName));
            if (filePath == null || !File.Exists(filePath))
                return Answer(command, FileNotFoundCode);

            return Answer(command, XRDeviceCommandResponseWrapper.SuccessCode, new XRDataWrapper(File.ReadAllBytes(filePath)));
        }

        private XRDeviceCommandResponseWrapper SaveAndAnswer(XRDeviceCommandWrapper command)
        {
            _state.Save(Folder);
            return Answer(command, XRDeviceCommandResponseWrapper.SuccessCode);
        }

        private static XRDeviceCommandResponseWrapper Answer(XRDeviceCommandWrapper command, string errorCode, IXRDataWrapper data = null, XRMeasurementSetWrapper measurementSet = null)
        {
            return new XRDeviceCommandResponseWrapper(command, errorCode, data, measurementSet);
        }

        #endregion

        #region State helpers

        private IDictionary<string, string> GetFileInfo(SimulatedDeviceFile file)
        {
            var info = file.Info.ToDictionary(v => v.Name, v => v.Value);
            info[DeviceFileIdKey] = file.DeviceFileID;
            info[ByteLengthKey] = GetDataLength(file).ToString(CultureInfo.InvariantCulture);
            return info;
        }

        private string GetNewDeviceFileId()
        {
            var id = _state.Files.Count + 1;
            while (_state.Files.Any(f => f.DeviceFileID == id.ToString(CultureInfo.InvariantCulture)))
                id++;
            return id.ToString(CultureInfo.InvariantCulture);
        }

        private string GetDataFilePath(SimulatedDeviceFile file)
        {
            return Path.Combine(Folder, FilesFolderName, file.DeviceFileID + ".bin");
        }

        private long GetDataLength(SimulatedDeviceFile file)
        {
            var dataFile = new FileInfo(GetDataFilePath(file));
            return dataFile.Exists ? dataFile.Length : 0;
        }

        private long GetFreeDiskSpace()
        {
            return _state.DiskSize - _state.Files.Sum(f => GetDataLength(f));
        }

        #endregion
    }
}
