/*
 * Gives device command senders shared response checks that log failures and record them in the
 * sync error collector; derived classes call CheckDeviceResponseSuccess from their command
 * callbacks.
 */
using System.Reflection;
using log4net;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
    public abstract class SyncDeviceCommandSenderBase
    {
        #region Fields

        /// <summary>
        /// The logger is named after this base type, so derived classes also log under it; the
        /// level flags are read once, when the type is initialized.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        protected static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
        protected static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        private readonly ISyncErrorCollector _syncErrorCollector;

        #endregion

        #region Constructor

        protected SyncDeviceCommandSenderBase(ISyncErrorCollector syncErrorCollector)
        {
            _syncErrorCollector = syncErrorCollector;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null response adds a device command error without command details and returns false.
        /// </summary>
        protected bool CheckHasResponse(IXRDeviceCommandResponseWrapper response)
        {
            if (response == null)
            {
                if (IsLogErrorEnabled)
                {
                    Log.Error("Null command response received (can happen at device departure).");
                }

                _syncErrorCollector.AddDeviceCommandError();
                return false;
            }

            return true;
        }

        protected bool CheckDeviceResponseSuccess(IXRDeviceCommandResponseWrapper response)
        {
            if (!CheckHasResponse(response))
            {
                return false;
            }

            var command = response.Command;

            // Success only logs at debug level; a failure records the command name together with
            // the device's error code string and returns false.
            if (response.IsSuccess)
            {
                if (IsLogDebugEnabled)
                {
                    Log.DebugFormat("Command [{0}] finished successfully.", command.Name);
                }

                return true;
            }

            if (IsLogErrorEnabled)
            {
                Log.ErrorFormat("Command [{0}] finished with error code [{1}].", command.Name, response.ErrorCodeString);
            }

            _syncErrorCollector.AddDeviceCommandError(command.Name, response.ErrorCodeString);
            return false;
        }

        #endregion
    }
}
