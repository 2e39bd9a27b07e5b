/*
 * Client for the sync web service with four operations: opening a session, closing it, listing
 * available files and checking device registration. Each operation is offered as a blocking call
 * and as a Begin/End pair in the IAsyncResult pattern. The signatures match the SOAP service
 * contract: Begin takes an AsyncCallback and state, and End, given the returned IAsyncResult,
 * yields the result.
 */
using System;
using System.ServiceModel;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.WebService
{
    public interface ISyncWebServiceClient
    {
        string EndpointAddress { get; }

        DeviceSession OpenDeviceSession(string deviceID, string securityKey, int securityType, string language);
        IAsyncResult BeginOpenDeviceSession(string deviceID, string securityKey, int securityType, string language, AsyncCallback callback, object asyncState);
        DeviceSession EndOpenDeviceSession(IAsyncResult result);
        DeviceSession CloseDeviceSession(string sessionID);
        IAsyncResult BeginCloseDeviceSession(string sessionID, AsyncCallback callback, object asyncState);
        DeviceSession EndCloseDeviceSession(IAsyncResult result);
        /// <summary>
        /// Parameter names are capitalized as in the service contract's GetAvailableFiles.
        /// </summary>
        AvailableFiles GetAvailableFiles(string SessionID, FileTypes FileType);
        IAsyncResult BeginGetAvailableFiles(string SessionID, FileTypes FileType, AsyncCallback callback, object asyncState);
        AvailableFiles EndGetAvailableFiles(IAsyncResult result);
        bool IsDeviceRegistered(string deviceID);
        IAsyncResult BeginIsDeviceRegistered(string deviceID, AsyncCallback callback, object asyncState);
        bool EndIsDeviceRegistered(IAsyncResult result);
    }
}
