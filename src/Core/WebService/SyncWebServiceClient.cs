using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.WebService
{
    /// <summary>
    /// Proxy for the SyncSvcSoapClient class.
    /// </summary>
    [InjectedSingleton]
    public class SyncWebServiceClient : ISyncWebServiceClient
    {
        private readonly SyncSvcSoapClient _syncSvcClientImpl;

        /// <summary>
        /// Public constructor accepts a SyncSvcSoapClient type so the injection container can inject instance.
        /// </summary>
        /// <param name="syncSvcClientImpl">
        /// SyncSvcSoapClient instance - CANNOT BE NULL (those pesky cyclical references!!!). :-(
        /// </param>
        public SyncWebServiceClient(SyncSvcSoapClient syncSvcClientImpl)
        {
            _syncSvcClientImpl = syncSvcClientImpl;
            // The channel is opened as soon as the container builds this singleton, so a failure
            // to open surfaces from the constructor.
            _syncSvcClientImpl.Open();
        }

        /// <summary>
        /// Endpoint address currently configured for this client.
        /// </summary>
        public string EndpointAddress
        {
            get { return _syncSvcClientImpl.Endpoint.Address.ToString(); }
        }

        #region ISyncSvcSoap Members

        /// <summary>
        /// This is the synchronous call. The Begin methods run these calls on a thread-pool thread,
        /// so a service exception reaches the caller only through the matching End method.
        /// </summary>
        public DeviceSession OpenDeviceSession(string deviceID, string securityKey, int securityType, string language)
        {
            return _syncSvcClientImpl.OpenDeviceSession(
                                deviceID, // Message.query-deviceID
                                securityKey, // Message.query-securitykey
                                securityType, // Message.query-securitytype
                                language); // Message.query-language 
        }

        /// <summary>
        /// Begin async version of OpenDeviceSession web service call
        /// </summary>
        /// <param name="deviceID">see OpenDeviceSession(string,string,int,string)</param>
        /// <param name="securityKey">see OpenDeviceSession(string,string,int,string)</param>
        /// <param name="securityType">see OpenDeviceSession(string,string,int,string)</param>
        /// <param name="language">see OpenDeviceSession(string,string,int,string)</param>
        /// <param name="callback">async callback method to execute when complete</param>
        /// <param name="asyncState">user state</param>
        /// <returns>the IAsyncResult async method response info</returns>
        public IAsyncResult BeginOpenDeviceSession(string deviceID, string securityKey,
                                                          int securityType, string language,
                                                          AsyncCallback callback, object asyncState)
        {
            // Delegate BeginInvoke runs OpenDeviceSession on a pool thread and calls callback
            // there. It is a .NET Framework feature and throws PlatformNotSupportedException on
            // .NET Core. asyncState comes back as IAsyncResult.AsyncState.
            return new Func<string, string, int, string, DeviceSession>(OpenDeviceSession).BeginInvoke(deviceID, // Message.query-deviceID
                                                                       securityKey, // Message.query-securitykey
                                                                       securityType, // Message.query-securitytype
                                                                       language, callback, asyncState); // Message.query-language 
        }

        /// <summary>
        /// Complete OpenDeviceSession web service call from async request.
        /// </summary>
        public DeviceSession EndOpenDeviceSession(IAsyncResult result)
        {
            // This accepts only a result from BeginOpenDeviceSession. A result from another Begin
            // method fails the cast of AsyncDelegate with InvalidCastException. EndInvoke blocks
            // until the call ends, rethrows its exception, and may be called once per result.
            return ((Func<string, string, int, string, DeviceSession>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        public DeviceSession CloseDeviceSession(string sessionID)
        {
            return _syncSvcClientImpl.CloseDeviceSession(sessionID);
        }

        /// <summary>
        /// Begin async version of CloseDeviceSession web service call.
        /// </summary>
        /// <param name="sessionID">see CloseDeviceSession(string)</param>
        /// <param name="callback">async callback method to execute when complete</param>
        /// <param name="asyncState">user state</param>
        /// <returns>the IAsyncResult async method response info</returns>
        public IAsyncResult BeginCloseDeviceSession(string sessionID, AsyncCallback callback, object asyncState)
        {
            // This uses the same pool-thread pattern as BeginOpenDeviceSession.
            return new Func<string, DeviceSession>(CloseDeviceSession).BeginInvoke(sessionID, callback, asyncState);
        }

        /// <summary>
        /// Complete CloseDeviceSession web service call from async request.
        /// </summary>
        public DeviceSession EndCloseDeviceSession(IAsyncResult result)
        {
            // This needs the result of BeginCloseDeviceSession, since the cast must match
            // Func<string, DeviceSession>.
            return ((Func<string, DeviceSession>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        public AvailableFiles GetAvailableFiles(string SessionID, FileTypes FileType)
        {
            return _syncSvcClientImpl.GetAvailableFiles(SessionID, FileType);
        }

        /// <summary>
        /// Begin async version of GetAvailableFiles web service call.
        /// </summary>
        /// <param name="SessionID">session to work with</param>
        /// <param name="FileType">file type to find files for</param>
        /// <param name="callback">async callback method to execute when complete</param>
        /// <param name="asyncState">user state</param>
        /// <returns>the IAsyncResult async method response info</returns>
        public IAsyncResult BeginGetAvailableFiles(string SessionID, FileTypes FileType,
                                                          AsyncCallback callback, object asyncState)
        {
            // This uses the same pool-thread pattern as BeginOpenDeviceSession.
            return new Func<string, FileTypes, AvailableFiles>(GetAvailableFiles).BeginInvoke(SessionID, FileType, callback, asyncState);
        }

        /// <summary>
        /// Complete GetAvailableFiles web service call from async request.
        /// </summary>
        public AvailableFiles EndGetAvailableFiles(IAsyncResult result)
        {
            // This needs the result of BeginGetAvailableFiles, for the same cast reason.
            return ((Func<string, FileTypes, AvailableFiles>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        public bool IsDeviceRegistered(string deviceID)
        {
            return _syncSvcClientImpl.IsDeviceRegistered(deviceID);           
        }

        /// <summary>
        /// Begin async version of IsDeviceRegistered web service call.
        /// </summary>
        /// <param name="deviceID">the device id to inquire about</param>
        /// <param name="callback">async callback method to execute when complete</param>
        /// <param name="asyncState">user state</param>
        /// <returns>the IAsyncResult async method response info</returns>
        public IAsyncResult BeginIsDeviceRegistered(string deviceID, AsyncCallback callback, object asyncState)
        {
            // This uses the same pool-thread pattern as BeginOpenDeviceSession.
            return new Func<string, bool>(IsDeviceRegistered).BeginInvoke(deviceID, callback, asyncState);
        }

        /// <summary>
        /// Complete IsDeviceRegistered web service call from async request.
        /// </summary>
        public bool EndIsDeviceRegistered(IAsyncResult result)
        {
            // This needs the result of BeginIsDeviceRegistered, since the cast must match
            // Func<string, bool>.
            return ((Func<string, bool>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }



        #endregion

        #region Async Delegates

        public delegate IAsyncResult BeginCloseDeviceSessionDelegate(string sessionID, AsyncCallback callback, object asyncState);

        public delegate IAsyncResult BeginGetAvailableFilesDelegate(string sessionID, FileTypes fileType, AsyncCallback callback, object asyncState);

        public delegate IAsyncResult BeginIsDeviceRegisteredDelegate(string deviceID, AsyncCallback callback, object asyncState);

        public delegate IAsyncResult BeginOpenDeviceSessionDelegate(string deviceID, string securityKey, int securityType, string language, AsyncCallback callback, object asyncState);

        public delegate DeviceSession EndCloseDeviceSessionDelegate(IAsyncResult result);

        public delegate AvailableFiles EndGetAvailableFilesDelegate(IAsyncResult result);

        public delegate AvailableFiles EndIsDeviceRegisteredDelegate(IAsyncResult result);

        public delegate DeviceSession EndOpenDeviceSessionDelegate(IAsyncResult result);

        #endregion
    }
}
