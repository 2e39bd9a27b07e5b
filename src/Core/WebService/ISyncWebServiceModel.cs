/*
 * Wraps the web service around one current session: it opens a session for a device id and
 * security key, closes it, fetches available files and checks registration. Each operation reports
 * through a callback whose first argument is a bool.
 */
using System;
using System.ServiceModel;
using log4net;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.WebService
{
    /// <summary>
    /// One request kind per model operation, with NotSet as zero.
    /// </summary>
    public enum SyncWebServiceModelRequestTypes
    {
        NotSet = 0,
        OpenSession,
        CloseSession,
        GetAvailableFiles,
        CheckIsDeviceRegistered
    }

    public interface ISyncWebServiceModel
    {
        string SessionId { get; }
        bool IsSessionOpenForDeviceId(string deviceId);

        void BeginOpenSession(string deviceId, string deviceSecurityKey, Action<bool> finishAction);
        void BeginCloseCurrentSession();
        void BeginCloseCurrentSession(Action<bool> finishAction);

        void BeginGetAvailableFiles(string deviceId, Action<bool, SyncWebService.FileInfo[]> finishAction);

        void BeginCheckIsDeviceRegistered(string deviceId, Action<bool, bool?> finishAction);
    }
}
