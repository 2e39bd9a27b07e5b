using System;
using log4net;
using WelroLio.Capsure.Core.Sync;
using WelroLio.Capsure.Properties;
using WelroLio.Capsure.SyncWebService;
using WelroLio.Core.Config;
using WelroLio.Core.Network;
using WelroLio.Core.Utility;
using FileInfo = WelroLio.Capsure.SyncWebService.FileInfo;
using WelroLio.Capsure.Core.Config;

namespace WelroLio.Capsure.Core.WebService
{
    /// <summary>
    /// A model that wraps calls into the sync web service (specifically, its async methods).
    /// </summary>
    /// <remarks>
    /// General flow is as follows:
    ///    - <see cref="BeginOpenSession"/>
    ///    - <see cref="BeginGetAvailableFiles"/> and <see cref="BeginCheckIsDeviceRegistered"/> WS calls any number of times
    ///    - <see cref="BeginCloseCurrentSession"/>
    /// Calls can be chained as needed in the async methods callbacks, if necessary, but do not initiate a new async WS call from within
    /// a WS callback method. Rather, let the method that initiated the async call initiate the next one upon successful return of
    /// the async callback.
    /// </remarks>
    [InjectedSingleton]
    public class SyncWebServiceModel : ISyncWebServiceModel
    {
        /// <summary>
        /// Server status codes are compared with this. Any other value is handled as a
        /// server-reported error and is not retried.
        /// </summary>
        public const int SuccessStatusCode = 0;
        /// <summary>
        /// This is passed as securityType on every open-session request.
        /// </summary>
        public const int SecurityKeyType = 1;

        #region Private member variables

        private readonly ISyncWebServiceClient                                              _syncWebServiceClient;
        private readonly ICultureUtility                                                    _cultureUtility;          
        private readonly ISyncErrorCollector                                                _syncErrorCollector;
        private readonly IDelegateHolder<IAsyncResult, DeviceIdInfo>                        _delegateHolder;
        private readonly IDelegateHelperWrapper                                             _delegateHelperWrapper;
        private readonly IRetryCountKeeper<SyncWebServiceModelRequestTypes>                 _retryCountKeeper;
        private readonly INetworkConnVerifier                                               _networkConnVerifier;

        #endregion Private member variables
        
        #region Constructors and destructor

        /// <summary>
        /// Create a new instance of this class.
        /// </summary>
        /// <param name="syncWebServiceFactory">
        /// The sync web service factory from which to initialize any web service clients that this object needs.
        /// </param>
        /// <param name="cultureUtility">
        /// The culture utility from which culture info will be retrieved (needed to pass to relevant web service calls).
        /// </param>
        /// <param name="syncErrorCollector">The <see cref="ISyncErrorCollector"/> instance to record any errors in.</param>
        /// <param name="delegateHolder">To hold the async web service method finish delegate provided by callers.</param>
        /// <param name="delegateHelperWrapper">To invoke callback delegates on the main user interface thread.</param>
        /// <param name="retryCountKeeper">To keep track of number of times failed web service requests are retried.</param>
        /// <param name="networkConnVerifier">To reset the network connection verification after a failed request.</param>
        /// <param name="syncAppOptionsModel">The options from which the retry settings are read.</param>
        public SyncWebServiceModel(ISyncWebServiceFactory syncWebServiceFactory, ICultureUtility cultureUtility,
                                   ISyncErrorCollector syncErrorCollector,
                                   IDelegateHolder<IAsyncResult, DeviceIdInfo> delegateHolder,
                                   IDelegateHelperWrapper delegateHelperWrapper,
                                   IRetryCountKeeper<SyncWebServiceModelRequestTypes> retryCountKeeper,
                                   INetworkConnVerifier networkConnVerifier, ISyncAppOptionsModel syncAppOptionsModel)
        {
            // The client is taken from the factory once, and every call of this singleton shares
            // it.
            _syncWebServiceClient = syncWebServiceFactory.SyncWebServiceClient;
            _cultureUtility = cultureUtility;
            _syncErrorCollector = syncErrorCollector;
            _delegateHolder = delegateHolder;
            _delegateHelperWrapper = delegateHelperWrapper;
            _retryCountKeeper = retryCountKeeper;
            _networkConnVerifier = networkConnVerifier;

            // Retry limits are read once here, so later changes to the options do not reach this
            // instance.
            ConfigureRetryCountKeeper(syncAppOptionsModel);
        }

        private void ConfigureRetryCountKeeper(ISyncAppOptionsModel syncAppOptionsModel)
        {
            _retryCountKeeper.MaxRetries = syncAppOptionsModel.WSRequestMaxRetries;
            _retryCountKeeper.RetryDelayMs = syncAppOptionsModel.WSRequestMaxRetryDelayMs;
        }

        #endregion Constructors and destructor

        #region ISyncWebServiceModel Members

        #region Properties

        /// <summary>
        /// The ID of the session with the server, a globally unique identifier, or <c>null</c> if no session open with the server.
        /// </summary>
        public String SessionId
        {
            // This is set only by the open and close End handlers, which run on the callback
            // thread rather than the caller's.
            get; private set;
        }

        /// <summary>
        /// The ID of the device for which the current session was opened (if a session is open), otherwise <c>null</c>.
        /// </summary>
        private String SessionDeviceId
        {
            get; set;
        }

        /// <summary>
        /// Whether a server session is currently open (if that's the case, then it is officially bound to a
        /// particular device ID). </summary>
        private Boolean IsSessionOpen
        {
            // An empty ID counts as no session.
            get { return !String.IsNullOrEmpty(SessionId); }
        }

        #endregion Properties
        
        /// <summary>
        /// Determine whether a connection has been opened to the sync web service for the specified device ID.
        /// </summary>
        /// <param name="deviceId">The ID of the device to check for a session.</param>
        /// <returns>
        /// <c>True</c> if a session is open to the web service for the specified device ID, otherwise <c>False</c>.
        /// </returns>
        public Boolean IsSessionOpenForDeviceId(String deviceId)
        {
            // With no session open this is false for every ID, including null.
            return IsSessionOpen && SessionDeviceId == deviceId;
        }

        /// <summary>
        /// Begin the process of opening the web service session for the specified device ID.
        /// </summary>
        /// <param name="deviceId">The ID of the device to open the session for.</param>
        /// <param name="deviceSecurityKey">The security key of the device.</param>
        /// <param name="finishAction">The action to call when the process of opening the session is finished.</param>
        public void BeginOpenSession(String deviceId, String deviceSecurityKey, Action<Boolean> finishAction)
        {
            // This runs before the argument checks, so with another device's session open even a
            // null ID gets ApplicationException. Reopening for the same device is allowed and
            // replaces SessionId on success.
            if (IsSessionOpen && !IsSessionOpenForDeviceId(deviceId))
            {
                if (IsLogErrorEnabled) { Log.ErrorFormat("Cannot open a new session for device [{0}] until the previous one for [{1}] is closed.", 
                                                                 deviceId, SessionDeviceId); }

                throw new ApplicationException("Cannot open a new session for a different device until the previous one is closed!");
            }

            if (String.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentException("Must specify a device ID.", "deviceId");
            }

            if (String.IsNullOrEmpty(deviceSecurityKey))
            {
                throw new ArgumentException(string.Format("Must specify a device security key for device [{0}].", deviceId), "deviceSecurityKey");
            }

            // This is sent to the server as the session language.
            var language = _cultureUtility.CurrentCultureAbbreviation;

            if (IsLogInfoEnabled) { Log.InfoFormat("Opening session to server [{0}] for device [{1}] with language [{2}] ...",
                                                   _syncWebServiceClient.EndpointAddress, deviceId, language); }
            
            // Begin request.
            IAsyncResult ar;
            // Only exceptions thrown while starting the request are caught here. Failures during
            // the call surface in EndOpenDeviceSession.
            try
            {
                ar =
                    _syncWebServiceClient.BeginOpenDeviceSession(deviceId, deviceSecurityKey, SecurityKeyType, language,
                                                                 EndOpenDeviceSession, null);
            }
            catch (Exception exc)
            {
                // The retry re-enters this method, so the checks above run again on every attempt.
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.OpenSession,
                                    Resources.SyncWebServiceModel_Error_opening_session_to_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                    "Error opening session to server",
                                    exc,
                                    () => BeginOpenSession(deviceId, deviceSecurityKey, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false));
                // No async result exists, so nothing may be pushed to the delegate holder.
                return;
            }

            // Push delegate.
            _delegateHolder.PushDelegate(ar, finishAction, new DeviceIdInfo(deviceId, deviceSecurityKey));
        }

        /// <summary>
        /// Close the currently open session with the server with no callback.
        /// </summary>
        /// <remarks>
        /// <see cref="BeginCloseCurrentSession()"/> should only be called once for a given WS session. You should create a new instance of
        /// this class to open another web service session (e.g. after a date change or for a different device).
        /// </remarks>
        public void BeginCloseCurrentSession()
        {
            BeginCloseCurrentSession(null);
        }

        /// <summary>
        /// Close the currently open session with the server with a callback.
        /// </summary>
        /// <param name="finishAction">
        /// The action to call when the session has been closed (with success, <c>True</c>, or failure, <c>False</c>).
        /// </param>
        /// <remarks>
        /// <see cref="BeginCloseCurrentSession()"/> should only be called once for a given WS session. You should create a new instance of
        /// this class to open another web service session (e.g. after a date change or for a different device).
        /// </remarks>
        public void BeginCloseCurrentSession(Action<Boolean> finishAction)
        {
            // With no session, the close is reported as success without any server call.
            if (IsSessionOpen)
            {
                if (IsLogInfoEnabled) { Log.InfoFormat("Closing session {0} for device [{1}] ...", SessionId, SessionDeviceId); }

                // Begin request.
                IAsyncResult ar;
                try
                {
                    // asyncState is null because the End handler finds finishAction through the
                    // delegate holder, keyed by ar.
                    ar = _syncWebServiceClient.BeginCloseDeviceSession(SessionId, EndCloseDeviceSession, null);
                }
                catch (Exception exc)
                {
                    RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.CloseSession,
                                        Resources.SyncWebServiceModel_Error_closing_session_to_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                        "Error closing session to server",
                                        exc,
                                        () => BeginCloseCurrentSession(finishAction),
                                        () => _delegateHelperWrapper.BeginInvoke(finishAction, false));
                    return;
                }

                // Push delegate.
                _delegateHolder.PushDelegate(ar, finishAction);
            }
            else
            {
                if (IsLogDebugEnabled) { Log.Debug("No session currently open, nothing to close."); }

                // finishAction gets true here even though nothing was sent.
                _delegateHelperWrapper.BeginInvoke(finishAction, true);
            }
        }

        /// <summary>
        /// Begin the asynchronous process of getting the list of files available for download from the server.
        /// </summary>
        /// <param name="deviceId">The ID of the device to get the list of files for.</param>
        /// <param name="finishAction">The action to execute when finished (see method signature for args).</param>
        public void BeginGetAvailableFiles(String deviceId, Action<Boolean, FileInfo[]> finishAction)
        {
            // This is checked outside the try, so a missing session throws to the caller instead
            // of being retried.
            if (!IsSessionOpenForDeviceId(deviceId)) { throw new ApplicationException("Must call BeginOpenSession first."); }

            if (IsLogInfoEnabled) { Log.InfoFormat("Beginning request to get online list of files for device [{0}] ...", deviceId); }

            // Begin request.
            IAsyncResult ar;
            try
            {
                // FileTypes.Any asks for every file type.
                ar = _syncWebServiceClient.BeginGetAvailableFiles(SessionId, FileTypes.Any, EndGetAvailableFiles, finishAction);
            }
            catch (Exception exc)
            {
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.GetAvailableFiles,
                                    Resources.SyncWebServiceModel_Error_requesting_file_records_from_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                    "Error requesting file records from server",
                                    exc,
                                    () => BeginGetAvailableFiles(deviceId, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false, null));
                return;
            }

            // Push delegate.
            _delegateHolder.PushDelegate(ar, finishAction, new DeviceIdInfo(deviceId, null));
        }

        /// <summary>
        /// Begin the asynchronous process of checking whether the device with the specified ID is currently registered
        /// on the server.
        /// </summary>
        /// <param name="deviceId">The ID of the device to check the registration status of.</param>
        /// <param name="finishAction">The action to execute when finished (see method signature for args).</param>
        public void BeginCheckIsDeviceRegistered(String deviceId, Action<Boolean, bool?> finishAction)
        {
            // This needs no open session. Only the device ID is sent.
            if (IsLogInfoEnabled) { Log.InfoFormat("Beginning checking registration status for device [{0}] ...", deviceId); }

            // Begin request.
            IAsyncResult ar;
            try
            {
                ar = _syncWebServiceClient.BeginIsDeviceRegistered(deviceId, EndCheckIsDeviceRegistered, finishAction);
            }
            catch (Exception exc)
            {
                // Failures of this request add no user-facing error, only log entries.
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.CheckIsDeviceRegistered,
                                    null, // Indicate NOT to record any local error messages.
                                    "Error checking whether device is registered on the server",
                                    exc,
                                    () => BeginCheckIsDeviceRegistered(deviceId, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false, null));
                return;
            }

            // Push delegate.
            _delegateHolder.PushDelegate(ar, finishAction, new DeviceIdInfo(deviceId, null));
        }

        #endregion ISyncWebServiceModel Members
        
        #region /////////////////////////////////// End methods ///////////////////////////////////

        /// <summary>
        /// Read out the response from the call to the <see cref="SyncWebService.OpenDeviceSession"/> method.
        /// </summary>
        /// <param name="ar">The result of <see cref="SyncWebService.OpenDeviceSession"/></param>
        private void EndOpenDeviceSession(IAsyncResult ar)
        {
            // This runs on the thread-pool callback thread. finishAction is always passed through
            // _delegateHelperWrapper.BeginInvoke, never called directly.
            DeviceIdInfo deviceIdInfo;
            Action<Boolean> finishAction;
            DeviceSession deviceSession;

            // Get delegate that was pushed, corresponding to the specified async result.
            _delegateHolder.PopDelegate(ar, out finishAction, out deviceIdInfo);

            // Try end open session request.
            if (!TryEndOpenDeviceSession(ar, finishAction, deviceIdInfo, out deviceSession)) { return; }

            // The success action sets this to false when the server reports status 0 but gives no
            // session ID, so the status alone does not count as opened.
            var innerResult = true;
            // A non-zero status is recorded as an error and not retried. The success action runs
            // only for status 0.
            var result = ProcessAsyncOperationFinish(
                Resources.SyncWebServiceModel_Error_opening_session_to_server,
                "Error opening session to server",
                SyncWebServiceModelRequestTypes.OpenSession,
                deviceSession.StatusCode,
                deviceSession.StatusMessage,
                () =>
                {
                  SessionId = deviceSession.SessionId; // Set it here so ID is available to any listeners via the finish event.
                  SessionDeviceId = deviceIdInfo.DeviceId;

                  // This fails when the server returned a null or empty ID. Both fields are then
                  // cleared, so IsSessionOpen stays false.
                  if (!IsSessionOpenForDeviceId(SessionDeviceId))
                  {
                      SessionId = null;
                      SessionDeviceId = null;

                      if (IsLogErrorEnabled) { Log.Error("Error opening session. Success returned, but no session ID specified."); }

                      innerResult = false;
                      return;
                  }

                  if (IsLogInfoEnabled) { Log.InfoFormat("Successfully opened session [{0}] for device [{1}]", SessionId, SessionDeviceId); }
                });
            
            // Call delegate.
            _delegateHelperWrapper.BeginInvoke(finishAction, result && innerResult);
        }

        /// <summary>
        /// Try to get the device session info to complete the request to open a device session.
        /// </summary>
        /// <param name="ar">The async result of the call to open the device session.</param>
        /// <param name="finishAction">The action to execute in case the process fails and we don't retry (return False).</param>
        /// <param name="deviceIdInfo">The device ID & security key info for the device for which the session was being opened.</param>
        /// <param name="deviceSession">The resulting device session info, if no errors occurred, otherwise <c>null</c>.</param>
        /// <returns><c>True</c> if no error occurred, otherwise <c>False</c>.</returns>
        private Boolean TryEndOpenDeviceSession(IAsyncResult ar, Action<Boolean> finishAction, DeviceIdInfo deviceIdInfo, out DeviceSession deviceSession)
        {
            // This is assigned first because out parameters must be set on every path, including
            // the catch.
            deviceSession = null;
            try
            {
                // This rethrows whatever the service call raised on its pool thread.
                deviceSession = _syncWebServiceClient.EndOpenDeviceSession(ar);
            }
            catch (Exception exc)
            {
                // The retry reuses the stored device ID and security key, which is why
                // BeginOpenSession keeps the key in DeviceIdInfo.
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.OpenSession,
                                    Resources.SyncWebServiceModel_Error_opening_session_to_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                    "Got an exception while calling end method EndOpenDeviceSession of web service client wrapper",
                                    exc,
                                    () => BeginOpenSession(deviceIdInfo.DeviceId, deviceIdInfo.SecurityKey, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false));
                // False means the retry or fail action now owns finishAction, so the caller must
                // not invoke it again.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read out the response from the call to the <see cref="SyncWebService.BeginCloseDeviceSession"/> method.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void EndCloseDeviceSession(IAsyncResult ar)
        {
            // Get delegate that was pushed (if any), corresponding to the specified async result.
            var finishAction = (Action<Boolean>)_delegateHolder.PopDelegate(ar);

            // Try end close session request.
            DeviceSession deviceSession;
            // On false, the retry or fail path has already taken over finishAction.
            if (!TryEndCloseDeviceSession(ar, finishAction, out deviceSession)) { return; }

            // The session fields are cleared only for status 0. On a server error SessionId stays
            // set and IsSessionOpen remains true.
            var result = ProcessAsyncOperationFinish(
                Resources.SyncWebServiceModel_Error_closing_session_to_server,
                "Error closing session to server",
                SyncWebServiceModelRequestTypes.CloseSession,
                deviceSession.StatusCode,
                deviceSession.StatusMessage,
                () =>
                {
                  if (IsLogInfoEnabled) { Log.InfoFormat("Successfully closed session [{0}] for device [{1}]", SessionId, SessionDeviceId); }

                  // Discard session ID.
                  SessionId = null;
                  SessionDeviceId = null;
                });
            
            // Call delegate.
            _delegateHelperWrapper.BeginInvoke(finishAction, result);
        }

        /// <summary>
        /// Try to get the device session info to complete the request to close a device session.
        /// </summary>
        /// <param name="ar">The async result of the call to close the device session.</param>
        /// <param name="finishAction">The action to execute in case the process fails and we don't retry (return False).</param>
        /// <param name="deviceSession">The resulting device session info, if no errors occurred, otherwise <c>null</c>.</param>
        /// <returns><c>True</c> if no error occurred, otherwise <c>False</c>.</returns>
        private Boolean TryEndCloseDeviceSession(IAsyncResult ar, Action<Boolean> finishAction, out DeviceSession deviceSession)
        {
            deviceSession = null;
            try
            {
                deviceSession = _syncWebServiceClient.EndCloseDeviceSession(ar);
            }
            catch (Exception exc)
            {
                // The retry goes through BeginCloseCurrentSession, which reports success without a
                // call if the session has been cleared by then.
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.CloseSession,
                                    Resources.SyncWebServiceModel_Error_closing_session_to_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                    "Got an exception while calling end method EndCloseDeviceSession of web service client wrapper",
                                    exc,
                                    () => BeginCloseCurrentSession(finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finish asynchronous request for available files.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void EndGetAvailableFiles(IAsyncResult ar)
        {
            DeviceIdInfo deviceIdInfo;
            Action<Boolean, FileInfo[]> finishAction;
            AvailableFiles onlineAvailableFiles; // The web service call result.

            // Get delegate that was pushed, corresponding to the specified async result.
            _delegateHolder.PopDelegate(ar, out finishAction, out deviceIdInfo);

            // Try end get available files request.
            if (!TryEndGetAvailableFiles(ar, finishAction, deviceIdInfo.DeviceId, out onlineAvailableFiles)) { return; }

            // This stays null when the status is non-zero, so finishAction then receives false and
            // null.
            FileInfo[] files = null;
            var innerResult = true;
            var result = ProcessAsyncOperationFinish(
                Resources.SyncWebServiceModel_Error_requesting_file_records_from_server,
                "Error requesting file records from server",
                SyncWebServiceModelRequestTypes.GetAvailableFiles,
                onlineAvailableFiles.StatusCode,
                onlineAvailableFiles.StatusMessage,
                () =>
                {
                  files = onlineAvailableFiles.Files;

                  // A null list is a failure, while an empty array is success with 0 records.
                  if (files == null)
                  {
                      if (IsLogErrorEnabled) { Log.Error("Error getting file records. Success reported, but result was null."); }

                      innerResult = false;
                      return;
                  }

                  if (IsLogInfoEnabled) { Log.InfoFormat("Successfully retrieved {0} file record(s) from server.", files.Length); }
                });
            
            // Call delegate.
            _delegateHelperWrapper.BeginInvoke(finishAction, (result && innerResult), files);
        }

        /// <summary>
        /// Try to get the files list from the web service.
        /// </summary>
        /// <param name="ar">The async result of the call to get the available files.</param>
        /// <param name="finishAction">The action to execute in case the process fails and we don't retry (return False).</param>
        /// <param name="deviceId">The ID of the device for which files are being requested.</param>
        /// <param name="onlineAvailableFiles">The files list, if no errors occurred, otherwise <c>null</c>.</param>
        /// <returns><c>True</c> if no error occurred, otherwise <c>False</c>.</returns>
        private Boolean TryEndGetAvailableFiles(IAsyncResult ar, Action<Boolean, FileInfo[]> finishAction, String deviceId,
                                                out AvailableFiles onlineAvailableFiles)
        {
            onlineAvailableFiles = null;
            try
            {
                onlineAvailableFiles = _syncWebServiceClient.EndGetAvailableFiles(ar);
            }
            catch (Exception exc)
            {
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.GetAvailableFiles,
                                    Resources.SyncWebServiceModel_Error_requesting_file_records_from_server + Resources.SyncWebServiceModel_Exc_extra_message,
                                    "Got an exception while calling end method EndGetAvailableFiles of web service client wrapper",
                                    exc,
                                    () => BeginGetAvailableFiles(deviceId, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false, null));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finish asynchronous request to determine whether a device ID is registered on the server.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void EndCheckIsDeviceRegistered(IAsyncResult ar)
        {
            DeviceIdInfo deviceIdInfo;
            Action<Boolean, bool?> finishAction;
            bool? isRegistered;

            // Get delegate that was pushed, corresponding to the specified async result.
            _delegateHolder.PopDelegate(ar, out finishAction, out deviceIdInfo);

            // Try end checking whether device is registered with the desired ID.
            if (!TryEndCheckIsDeviceRegistered(ar, finishAction, deviceIdInfo.DeviceId, out isRegistered)) { return; }

            // This call carries no status code, so any response without an exception counts as
            // success and is recorded here instead of in ProcessAsyncOperationFinish.
            _retryCountKeeper.RecordSuccess(SyncWebServiceModelRequestTypes.CheckIsDeviceRegistered);
            
            // Call delegate.
            if (IsLogInfoEnabled) { Log.Info("Successfully checked whether device is registered on the server."); }
            // isRegistered always holds the service's answer here, because the End call returned
            // without an exception.
            _delegateHelperWrapper.BeginInvoke(finishAction, true, isRegistered);
        }

        /// <summary>
        /// Try to get the device registration status from the web service.
        /// </summary>
        /// <param name="ar">The async result of the call to check the device registration.</param>
        /// <param name="finishAction">The action to execute in case the process fails and we don't retry (return False).</param>
        /// <param name="deviceId">The ID of the device whose registration status is being requested.</param>
        /// <param name="isRegistered">The registration status, if no errors occurred, otherwise <c>null</c>.</param>
        /// <returns><c>True</c> if no error occurred, otherwise <c>False</c>.</returns>
        private bool TryEndCheckIsDeviceRegistered(IAsyncResult ar, Action<Boolean, bool?> finishAction, String deviceId, out bool? isRegistered)
        {
            // null stands for "unknown". The fail path passes false and null to finishAction.
            isRegistered = null;
            try
            {
                isRegistered = _syncWebServiceClient.EndIsDeviceRegistered(ar);
            }
            catch (Exception exc)
            {
                RetryOrFailAfterExc(SyncWebServiceModelRequestTypes.CheckIsDeviceRegistered,
                                    null, // Indicate NOT to record any local error messages.
                                    "Got an exception while calling end method EndIsDeviceRegistered of web service client wrapper",
                                    exc,
                                    () => BeginCheckIsDeviceRegistered(deviceId, finishAction),
                                    () => _delegateHelperWrapper.BeginInvoke(finishAction, false, null));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Record any error and indicate whether processing was successful or not.
        /// </summary>
        /// <param name="localizedErrorMessage">The message to record locally, if any (ignored if <c>null</c>) (see <paramref name="statusMessage"/>).</param>
        /// <param name="unlocalizedErrorMessage">The message to record to the log file.</param>
        /// <param name="requestType">The type of web service request that this is for.</param>
        /// <param name="statusCode">The status code returned by the server (0 = success).</param>
        /// <param name="statusMessage">
        /// The status message received from the server, which may be <c>null</c> if none were received, and may need to be appended
        /// to <paramref name="localizedErrorMessage"/>. If this is <c>null</c>, then only the <paramref name="unlocalizedErrorMessage"/> will be logged.
        /// </param>
        /// <param name="onSuccessInnerProcessAction">The action to call in case of success.</param>
        /// <returns>
        /// <c>True</c> if the server reported success, otherwise <c>False</c>.
        /// </returns>
        private bool ProcessAsyncOperationFinish(String localizedErrorMessage, String unlocalizedErrorMessage, SyncWebServiceModelRequestTypes requestType,
                                                 int statusCode, String statusMessage, Action onSuccessInnerProcessAction)
        {
            // Check status code for errors.
            if (statusCode == SuccessStatusCode)
            {
                // Success is recorded before the inner action, so it stays recorded even when that
                // action reports its own failure through innerResult.
                _retryCountKeeper.RecordSuccess(requestType);
                onSuccessInnerProcessAction();
                return true;
            }

            // Status errors go to the collector with the server's code and message. Only
            // exceptions lead to retries.
            _syncErrorCollector.AddSyncServiceError(localizedErrorMessage, statusCode, statusMessage);
            // For example, code 3 with message "x" logs "Error opening session to server: [3: x]."
            if (IsLogErrorEnabled) { Log.ErrorFormat(unlocalizedErrorMessage + ": [{0}: {1}].", statusCode, statusMessage); }
            return false;
        }

        /// <summary>
        /// Record a failure and either retry the request or give up, depending upon how many times we've retried already.
        /// </summary>
        /// <param name="retryKey">The key for the retry count to use.</param>
        /// <param name="localizedErrorMessage">
        /// An appropriate localized error message to record on the capsure client side, or <c>null</c> to indicate NOT to
        /// record any error message.
        /// </param>
        /// <param name="unlocalizedErrorMessage">The message to log.</param>
        /// <param name="exc">The exception that caused the problem.</param>
        /// <param name="retryAction">The method to call if we should retry the request.</param>
        /// <param name="failAction">The method to call if we should give up.</param>
        private void RetryOrFailAfterExc(SyncWebServiceModelRequestTypes retryKey, String localizedErrorMessage, String unlocalizedErrorMessage,
                                         Exception exc, Action retryAction, Action failAction)
        {
            int numFailuresWhileRetryingForKey;
            // The failure is recorded first to get the attempt number for the log line. The
            // keeper's return value decides whether the user-facing message is added.
            var recordLocalizedErrorMessage = _retryCountKeeper.RecordFailure(retryKey, out numFailuresWhileRetryingForKey);

            // For example, a third recorded failure to start an open-session request logs "Error
            // opening session to server (attempt #3)" followed by the exception.
            LogAndReportError(localizedErrorMessage, recordLocalizedErrorMessage,
                              String.Format(unlocalizedErrorMessage + " (attempt #{0})", numFailuresWhileRetryingForKey), exc);

            // Network verification is reset on every failure, before the keeper chooses to retry
            // or give up.
            _networkConnVerifier.ResetVerification();

            // The keeper chooses retryAction or failAction using the MaxRetries and RetryDelayMs
            // set in the constructor.
            _retryCountKeeper.RetryOrFail(retryKey, retryAction, failAction);
        }

        /// <summary>
        /// Send an exception to the error collector and log & report errors.
        /// </summary>
        /// <param name="localizedErrorMessage">
        /// The localized message to send to the error collector as a general error. May be <c>null</c>, indicating that no report of this
        /// error should be sent (only the internal error is logged).
        /// </param>
        /// <param name="recordLocalizedErrorMessage">Whether or not the localized error message should be recorded on the capsure client as well.</param>
        /// <param name="unlocalizedErrorMessage">The message to log.</param>
        /// <param name="exc">The exception that caused the problem.</param>
        private void LogAndReportError(String localizedErrorMessage, Boolean recordLocalizedErrorMessage,
                                       String unlocalizedErrorMessage, Exception exc)
        {
            // A null or empty message is never added, even when the keeper asks for it to be
            // recorded.
            if (recordLocalizedErrorMessage && !String.IsNullOrEmpty(localizedErrorMessage))
            {
                _syncErrorCollector.AddGeneralError(localizedErrorMessage);
            }

            if (IsLogErrorEnabled) { Log.ErrorFormat("{0}:{1}{2}", unlocalizedErrorMessage, Environment.NewLine, exc); }
        }

        #endregion /////////////////////////////// End methods ///////////////////////////////////

        #region Private variables

        private static readonly ILog Log
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These flags must stay below Log, because static fields initialize in textual order and
        /// these read Log. They are read once, so later log configuration changes do not alter
        /// which messages are written.
        /// </summary>
        private static readonly Boolean IsLogDebugEnabled = Log.IsDebugEnabled;
        private static readonly Boolean IsLogInfoEnabled = Log.IsInfoEnabled;
        private static readonly Boolean IsLogErrorEnabled = Log.IsErrorEnabled;

        /// <summary>
        /// Holder for the device ID and device security key sent by the client user.
        /// </summary>
        public class DeviceIdInfo
        {
            /// <summary>
            /// Create a new instance of this class.
            /// </summary>
            /// <param name="deviceId">The device ID.</param>
            /// <param name="securityKey">The device security key.</param>
            public DeviceIdInfo(String deviceId, String securityKey)
            {
                // SecurityKey is null for every request except opening a session, the only one
                // whose retry needs it.
                DeviceId = deviceId;
                SecurityKey = securityKey;
            }

            public String DeviceId
            {
                get; private set;
            }

            public String SecurityKey
            {
                get; private set;
            }
        }

        #endregion Private variables
    }
}
