using System;
using System.Reflection;
using System.ServiceModel;
using log4net;
using WelroLio.Capsure.Core.Config;
using WelroLio.Core.Config;
using WelroLio.Core.Utility;
using WelroLio.Core.Web;
using WelroLio.Capsure.SyncWebService;

namespace WelroLio.Capsure.Core.WebService
{
    /// <summary>
    /// Implementation of ISyncWebServiceFactory that creates the Sync WebService client.
    /// </summary>
    [InjectedSingleton]
    public class SyncWebServiceFactory : ISyncWebServiceFactory
    {
        // ReSharper disable InconsistentNaming
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Log levels are read once, when the type is initialised, so changing them at runtime does
        /// not affect these checks.
        /// </summary>
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;
        // ReSharper restore InconsistentNaming

        #region Member Variables

        private readonly IDeviceSyncOptionsModel _deviceSyncOptionsModel;
        private readonly IAppConfigUtility _appConfigUtility;
        private readonly IUrlLogic _urlLogic;

        /// <summary>
        /// Sync web service client
        /// </summary>
        private ISyncWebServiceClient _syncWebServiceClient;

        #endregion

        /// <summary>
        /// 'Structor'
        /// </summary>
        /// <param name="deviceSyncOptionsModel">the DeviceSyncOptionsModel to use</param>
        /// <param name="appConfigUtility">the AppConfigUtility object to use</param>
        /// <param name="urlLogic">the UrlLogic object to use</param>
        public SyncWebServiceFactory(IDeviceSyncOptionsModel deviceSyncOptionsModel, IAppConfigUtility appConfigUtility, IUrlLogic urlLogic)
        {
            _deviceSyncOptionsModel = deviceSyncOptionsModel;
            _appConfigUtility = appConfigUtility;
            _urlLogic = urlLogic;
        }

        #region ISyncWebServiceFactory implementation

        public ISyncWebServiceClient SyncWebServiceClient
        {
            get
            {
                // using singleton pattern because there may be MANY threads that need to access this client
                if (_syncWebServiceClient == null)
                {
                    // Both settings are read on every attempt until a client is created, and are
                    // ignored once one exists.
                    string endpointConfigName = _deviceSyncOptionsModel.SyncServiceEndpointConfigurationName;
                    string endpointAddress = _deviceSyncOptionsModel.SyncServiceAddress;
                    try
                    {
                        SyncSvcSoapClient syncSvcClient;
                        // A named endpoint in the app configuration takes precedence, and
                        // SyncServiceAddress is used only when no such entry exists.
                        if (_appConfigUtility.HasConfiguredEndpoint(endpointConfigName))
                        {
                            if (IsLogDebugEnabled)
                            {
                                Log.DebugFormat("Creating sync service SOAP client from app configuration [{0}] ...", endpointConfigName);
                            }
                            // found endpoint in app config, create using settings in it
                            syncSvcClient = new SyncSvcSoapClient(endpointConfigName);
                        }
                        else
                        {
                            if (IsLogDebugEnabled)
                            {
                                Log.DebugFormat("Creating sync service SOAP client for endpoint [{0}] ...", endpointAddress);
                            }
                            // use defaults
                            //  1. use URL to figure out if secure or not (https = secure, o.w. NOT)
                            var secureOrNotBinding = new BasicHttpBinding(_urlLogic.GetDefaultSecurityModeForUrl(endpointAddress));
                            //  2. get endpoint from injected config value
                            var endpoint = new EndpointAddress(endpointAddress);
                            // The security mode comes from the URL, so an https address gets a
                            // secure binding.
                            syncSvcClient = new SyncSvcSoapClient(secureOrNotBinding, endpoint);
                        }

                        // The field is set only after the container has produced the wrapper, so a
                        // failed attempt leaves it null and the next call tries again.
                        _syncWebServiceClient = InjectionContainer.GetInstanceWith<ISyncWebServiceClient, SyncSvcSoapClient>(syncSvcClient);
                    }
                    catch (InvalidOperationException error)
                    {
                        // Only InvalidOperationException is caught here; any other exception
                        // propagates to the caller.
                        if (IsLogErrorEnabled)
                        {
                            Log.ErrorFormat("Got an error initializing sync service SOAP client:{0}{1}", Environment.NewLine, error);
                        }
                    }
                }

                // Returns null if creation failed with InvalidOperationException.
                return _syncWebServiceClient;
            }
        }

        #endregion
    }
}
