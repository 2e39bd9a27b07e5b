using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using WelroLio.Capsure.Core.Device;
using WelroLio.Core.Config;
using WelroLio.Core.Serialization;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;

namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Base class for models which perform device sync functions.
  /// </summary>
  public abstract class BaseSyncModel : ViewModelBase, IBaseSyncModel
  {
    private readonly ISyncDeviceStateTracker _deviceStateTracker;
    private readonly ISimpleDelegateHolder _delegateHolder;
    protected readonly ISyncErrorCollector _syncErrorCollector;

    /// <summary>
    /// Log levels are read once when the type is initialised, so later changes to the log
    /// configuration do not change which of these checks pass.
    /// </summary>
    protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    protected static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
    protected static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
    protected static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

    /// <summary>
    /// Constructor.
    /// </summary>
    protected BaseSyncModel(ISyncDeviceStateTracker deviceStateTracker,
                            ISimpleDelegateHolder delegateHolder,
                            ISyncErrorCollector syncErrorCollector)
    {
      _deviceStateTracker = deviceStateTracker;
      _delegateHolder = delegateHolder;
      _syncErrorCollector = syncErrorCollector;
    }

    /// <summary>
    /// Gets whether a sync is currently in progress.
    /// </summary>
    public abstract bool IsSyncInProgress { get; }

    /// <summary>
    /// Gets the current sync status.
    /// </summary>
    public abstract string CurrentSyncStatus { get; }

    /// <summary>
    /// Implemented by derived classes to end the sync.
    /// </summary>
    protected abstract void EndSync();

    /// <summary>
    /// Gets the ID of the device currently being synched.
    /// </summary>
    protected string SyncDeviceId { get; private set; }

    /// <summary>
    /// Gets the chip ID of the device currently being synched.
    /// </summary>
    protected string SyncDeviceChipId { get; private set; }

    /// <summary>
    /// Gets the result of the last sync, if any.
    /// </summary>
    public SyncResults LastSyncResult { get; protected set; }

    /// <summary>
    /// Base implementation of BeginSync, to be called before beginning sync.
    /// Sets up connections and other things governing the sync operation.
    /// </summary>
    protected void BeginSync(Action syncEndAction, Action continueSyncAction)
    {
      // Both checks run before anything is pushed or assigned, so a rejected start leaves the
      // delegate holder and the device fields unchanged.
      if (IsSyncInProgress)
      {
        throw new ApplicationException(
          "It is not possible to start a sync while another one is running.");
      }

      if (!_deviceStateTracker.HasActiveDevice)
      {
        throw new ApplicationException(
          "It is not possible to sync without an available device!");
      }

      // Stored against this instance and taken back by PopSyncEndAction.
      _delegateHolder.PushDelegate(this, syncEndAction);

      // The device is captured here so later availability checks test the device the sync started
      // with, even if a different device becomes active.
      var activeDevice = _deviceStateTracker.ActiveDeviceInfo;
      SyncDeviceId = activeDevice.DeviceId;
      SyncDeviceChipId = activeDevice.ChipId;

      if (IsLogInfoEnabled)
      {
        Log.InfoFormat("Beginning sync of {0} device [{1}] ...", activeDevice.DisplayName, SyncDeviceId);
      }

      DelegateHelper.BeginInvoke(continueSyncAction);
    }
    
    protected Action PopSyncEndAction()
    {
      return _delegateHolder.PopAction(this);
    }

    /// <summary>
    /// Gets whether we are still connected to the active device we started our sync with.
    /// </summary>
    private bool IsSyncDeviceStillAvailable
    {
      get { return _deviceStateTracker.IsDeviceAvailable(SyncDeviceId); }
    }

    /// <summary>
    /// Returns true if it is OK to continue performing operations in the middle of a sync, or
    /// false if the sync has to be ended for some reason. In the false case it will end the sync.
    /// </summary>
    protected bool CanContinueSync()
    {
      // EndSync is already called on the false path, so callers must stop and not end the sync
      // again.
      if (!IsSyncDeviceStillAvailable)
      {
        if(IsLogErrorEnabled) Log.ErrorFormat("Aborting sync because device [{0}] is no longer available.", SyncDeviceId);
        _syncErrorCollector.AddDeviceNotAvailableError();
        EndSync();
        return false;
      }

      return true;
    }

    /// <summary>
    /// Checks to see if a command could be sent to the device, and if not,
    /// then aborts the sync by calling EndSync.
    /// </summary>
    protected void CheckCommandSent(bool sendResult)
    {
      // A failed send is recorded as the same device-not-available error as a lost device. No
      // value is returned, so the caller cannot tell from this call whether the sync was ended.
      if (!sendResult)
      {
        if (IsLogErrorEnabled) Log.ErrorFormat("Aborting sync because sending a command to device [{0}] failed.", SyncDeviceId);
        _syncErrorCollector.AddDeviceNotAvailableError();
        EndSync();
      }
    }

    /// <summary>
    /// Helper method to log a list of FileInfo objects.
    /// </summary>
    protected static void LogFileInfoList(string logMessage, IList<FileInfoItem> fileInfos, bool appendFileAction, bool includeDeviceFileId)
    {
      // Nothing is logged for an empty list, and the string is only built when debug logging is
      // on.
      if (IsLogDebugEnabled && (fileInfos.Count > 0))
      {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < fileInfos.Count; i++)
        {
          sb.Append("\t");
          FileInfoItem fileInfo = fileInfos[i];
          if (appendFileAction)
            sb.AppendFormat("{0}: ", fileInfo.NextSyncActionVerb);
          sb.Append(fileInfo.GetNameVersionIdDescription(includeDeviceFileId));
          // Items are separated by newlines with no trailing newline; two items give "\tA" newline
          // "\tB".
          if (i < (fileInfos.Count - 1))
            sb.Append(Environment.NewLine);
        }

        // logMessage becomes part of the format string, so it must not contain braces.
        Log.DebugFormat(logMessage + ":{0}{1}", Environment.NewLine, sb.ToString());
      }
    }

  }
}
