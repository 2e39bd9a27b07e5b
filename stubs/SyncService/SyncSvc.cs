// Stand-in for the vendor's sync web service (replacement server): the SOAP operations of the
// project's own contract SyncSvcSoap, answered from the data folder's catalogue (see SyncCatalogue).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using log4net;
using WelroLio.Capsure.SyncWebService;

namespace SyncService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SyncSvc : SyncSvcSoap
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Status codes

        public const int SuccessStatusCode = 0;
        public const int UnknownDeviceStatusCode = 1;
        public const int InvalidSecurityKeyStatusCode = 2;
        public const int UnsupportedSecurityTypeStatusCode = 3;
        public const int InvalidSessionStatusCode = 4;
        public const int SecurityKeyType = 1;

        #endregion

        private readonly SyncCatalogue _catalogue;
        private readonly string _fileUrlBase;
        private readonly Dictionary<string, string> _sessionDeviceIds = new Dictionary<string, string>();
        private readonly object _lockObject = new object();

        /// <param name="catalogue">The catalogue of files and devices to serve.</param>
        /// <param name="fileUrlBase">The URL under which the data files are served, ending with '/'.</param>
        public SyncSvc(SyncCatalogue catalogue, string fileUrlBase)
        {
            _catalogue = catalogue;
            _fileUrlBase = fileUrlBase;
        }

        #region Operations

        public DeviceSession OpenDeviceSession(string deviceID, string securityKey, int securityType, string language)
        {
            Log.InfoFormat("OpenDeviceSession device [{0}] language [{1}]", deviceID, language);

            var device = _catalogue.FindDevice(deviceID);
            if (device == null)
            {
                return new DeviceSession { StatusCode = UnknownDeviceStatusCode, StatusMessage = "Unknown device " + deviceID };
            }
            if (securityType != SecurityKeyType)
            {
                return new DeviceSession { StatusCode = UnsupportedSecurityTypeStatusCode, StatusMessage = "Unsupported security type " + securityType };
            }
            if (device.SecurityKey != securityKey)
            {
                return new DeviceSession { StatusCode = InvalidSecurityKeyStatusCode, StatusMessage = "Invalid security key for device " + deviceID };
            }

            var sessionId = Guid.NewGuid().ToString();
            lock (_lockObject)
            {
                _sessionDeviceIds[sessionId] = deviceID;
            }
            return new DeviceSession { StatusCode = SuccessStatusCode, StatusMessage = "Session opened", SessionId = sessionId };
        }

        public DeviceSession CloseDeviceSession(string sessionID)
        {
            Log.InfoFormat("CloseDeviceSession [{0}]", sessionID);

            bool removed;
            lock (_lockObject)
            {
                removed = sessionID != null && _sessionDeviceIds.Remove(sessionID);
            }
            return removed
                ? new DeviceSession { StatusCode = SuccessStatusCode, StatusMessage = "Session closed", SessionId = sessionID }
                : new DeviceSession { StatusCode = InvalidSessionStatusCode, StatusMessage = "No open session " + sessionID };
        }

        public AvailableFiles GetAvailableFiles(string SessionID, FileTypes FileType)
        {
            Log.InfoFormat("GetAvailableFiles [{0}] type [{1}]", SessionID, FileType);

            lock (_lockObject)
            {
                if (SessionID == null || !_sessionDeviceIds.ContainsKey(SessionID))
                {
                    return new AvailableFiles { StatusCode = InvalidSessionStatusCode, StatusMessage = "No open session " + SessionID };
                }
            }

            var files = _catalogue.GetFiles()
                .Where(f => FileType == FileTypes.Any || f.Type == FileType)
                .Select(f => new FileInfo
                {
                    FileType = f.Type,
                    FileID = f.Id,
                    SKU = f.Sku,
                    Description = f.Description,
                    VersionString = f.Version,
                    VersionDate = f.Date,
                    ByteLength = new System.IO.FileInfo(f.DataFilePath).Length,
                    RequiresPurchase = f.RequiresPurchase,
                    FileURL = _fileUrlBase + Uri.EscapeDataString(f.Id)
                })
                .ToArray();

            return new AvailableFiles { StatusCode = SuccessStatusCode, StatusMessage = files.Length + " file(s)", Files = files };
        }

        public bool IsDeviceRegistered(string deviceID)
        {
            var device = _catalogue.FindDevice(deviceID);
            Log.InfoFormat("IsDeviceRegistered [{0}]: {1}", deviceID, device != null && device.IsRegistered);
            return device != null && device.IsRegistered;
        }

        #endregion

        #region Async pattern members of the contract (answered synchronously)

        private static IAsyncResult Completed<T>(T result, AsyncCallback callback, object asyncState)
        {
            var source = new TaskCompletionSource<T>(asyncState);
            source.SetResult(result);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }

        private static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).Result;
        }

        public IAsyncResult BeginOpenDeviceSession(string deviceID, string securityKey, int securityType, string language, AsyncCallback callback, object asyncState)
        {
            return Completed(OpenDeviceSession(deviceID, securityKey, securityType, language), callback, asyncState);
        }

        public DeviceSession EndOpenDeviceSession(IAsyncResult result)
        {
            return End<DeviceSession>(result);
        }

        public IAsyncResult BeginCloseDeviceSession(string sessionID, AsyncCallback callback, object asyncState)
        {
            return Completed(CloseDeviceSession(sessionID), callback, asyncState);
        }

        public DeviceSession EndCloseDeviceSession(IAsyncResult result)
        {
            return End<DeviceSession>(result);
        }

        public IAsyncResult BeginGetAvailableFiles(string SessionID, FileTypes FileType, AsyncCallback callback, object asyncState)
        {
            return Completed(GetAvailableFiles(SessionID, FileType), callback, asyncState);
        }

        public AvailableFiles EndGetAvailableFiles(IAsyncResult result)
        {
            return End<AvailableFiles>(result);
        }

        public IAsyncResult BeginIsDeviceRegistered(string deviceID, AsyncCallback callback, object asyncState)
        {
            return Completed(IsDeviceRegistered(deviceID), callback, asyncState);
        }

        public bool EndIsDeviceRegistered(IAsyncResult result)
        {
            return End<bool>(result);
        }

        #endregion
    }
}
