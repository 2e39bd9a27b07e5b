/*
 * Gives device update models a one-at-a-time guard and an end-of-update callback. BeginUpdate
 * claims the busy flag, records the device and hands the caller's end action to the delegate
 * holder. EndUpdate clears the flag and asks the holder to pop and begin that action, so each
 * BeginUpdate should be matched by one EndUpdate.
 */
using System;
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;
using log4net;

namespace WelroLio.Capsure.Core.Sync
{
    public abstract class BaseDeviceUpdateModel : ViewModelBase
    {
        private readonly ISimpleDelegateHolder _delegateHolder;
        protected readonly ISyncDeviceStateTracker _syncDeviceStateTracker;

        private readonly object _lockObject = new object();
        private bool _isUpdating;

        protected string _updateDeviceId;

        protected BaseDeviceUpdateModel(ISimpleDelegateHolder delegateHolder, ISyncDeviceStateTracker deviceStateTracker)
        {
            _delegateHolder = delegateHolder;
            _syncDeviceStateTracker = deviceStateTracker;
        }

        protected void BeginUpdate(string deviceId, Action updateEndAction)
        {
            lock (_lockObject)
            {
                if (_isUpdating)
                {
                    // A second update on the same model while one is running fails here, before
                    // any state is touched.
                    throw new ApplicationException("Should not be called again when already processing files.");
                }

                _isUpdating = true;
            }

            _updateDeviceId = deviceId;

            _delegateHolder.PushDelegate(this, updateEndAction);
        }

        protected void EndUpdate()
        {
            lock (_lockObject)
            {
                _isUpdating = false;
            }

            // The flag is cleared first so that the popped end action can start a new update.
            _delegateHolder.PopAndBeginAction(this);
        }

        /// <summary>
        /// Initialised in this class, so the logger is named after BaseDeviceUpdateModel for every
        /// derived model as well.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        protected static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        protected static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
        protected static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;
    }
}
