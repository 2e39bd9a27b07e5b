/*
 * Base for device update models that send a series of files to one device through
 * BaseDeviceUpdateModel's update start and end. BeginFileUpdates starts the update, stores an
 * enumerator over the files, and then hands control to the subclass's OnBeginFileUpdates. The
 * subclass checks each command response with CanContinueUpdate to decide whether to go on.
 * Failures are recorded in the sync error collector, and a failed file does not stop the run while
 * the device stays available.
 */
using System;
using System.Collections.Generic;
using WelroLio.Core.ColorObjects;
using WelroLio.Core.Utility;
using WelroLio.Capsure.Core.Device;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Sync
{
  /// <summary>
  /// Base class for sending files to a Capsure device that supports the ability to send multiple files through
  ///  command responses instead of more generic file events.
  /// </summary>
  public abstract class BaseSyncDeviceFileUpdateModel : BaseDeviceUpdateModel, IBaseSyncDeviceFileUpdateModel
  {
    #region Protected fields

    protected readonly ISyncErrorCollector _syncErrorCollector;

    /// <summary>
    /// Set by BeginFileUpdates before OnBeginFileUpdates runs, so subclasses advance it to pick the
    /// next file.
    /// </summary>
    protected IEnumerator<FileInfoItem> _fileInfoEnumerator;

    #endregion



    #region Private properties

    private string _currentSyncStatus;

    #endregion



    #region Protected abstract methods

    protected abstract void OnBeginFileUpdates();

    #endregion



    #region Constructor

    protected BaseSyncDeviceFileUpdateModel(ISimpleDelegateHolder delegateHolder, ISyncDeviceStateTracker deviceStateTracker, ISyncErrorCollector syncErrorCollector)
      : base(delegateHolder, deviceStateTracker)
    {
      _syncErrorCollector = syncErrorCollector;
    }

    #endregion




    #region Public properties

    /// <summary>
    /// Set by subclasses; each assignment raises a change notification.
    /// </summary>
    public string CurrentSyncStatus
    {
      get { return _currentSyncStatus; }
      protected set
      {
        _currentSyncStatus = value;
        NotifyPropertyChanged(nameof(CurrentSyncStatus));
      }
    }

    #endregion



    #region Update starting

    public void BeginFileUpdates(string deviceId, IEnumerable<FileInfoItem> fileInfos, Action updateEndAction)
    {
      // The update is begun before the enumerator is stored and the subclass hook is called, so
      // the subclass sees both.
      BeginUpdate(deviceId, updateEndAction);

      _fileInfoEnumerator = fileInfos.GetEnumerator();
      OnBeginFileUpdates();
    }

    #endregion



    #region Protected methods

    /// <summary>
    /// The value is converted with ToString, so a null value throws instead of setting the
    /// argument.
    /// </summary>
    protected static void SetCommandAttribute<T>(IXRDeviceCommandWrapper command, string attributeName, T value)
    {
      if (IsLogDebugEnabled)
        Log.DebugFormat("{0} parameter [{1}]: [{2}].", command.Name, attributeName, value);
      command.SetArgument(attributeName, value.ToString());
    }

    /// <summary>
    /// A null response records a command error, ends the update and returns false. A successful
    /// response returns true. A failed response records a file error but still returns true while
    /// the device is available. Example: file 3 of 5 fails on a connected device, so the method
    /// returns true and the next file can be sent.
    /// </summary>
    protected bool CanContinueUpdate(IXRDeviceCommandResponseWrapper response, INamedIdentifiedItem lastFileInfo)
    {
      if (response == null)
      {
        if (IsLogErrorEnabled)
          Log.Error("Null command response received (can happen at device departure).");

        _syncErrorCollector.AddDeviceCommandError();

        EndUpdate();
        return false;
      }

      if (CheckWasResponseSuccessful(lastFileInfo, response))
        return true;

      if (_syncDeviceStateTracker.IsDeviceAvailable(_updateDeviceId))
        return true;

      if (IsLogErrorEnabled)
        Log.ErrorFormat("Device [{0}] is no longer available, so aborting update process ...", _updateDeviceId);

      EndUpdate();
      return false;
    }

    /// <summary>
    /// On failure, the file name and error code are added to the collector; success only logs.
    /// </summary>
    private bool CheckWasResponseSuccessful(INamedIdentifiedItem lastFileInfo, IXRDeviceCommandResponseWrapper response)
    {
      var command = response.Command;

      if (response.IsSuccess)
      {
        if (IsLogDebugEnabled)
          Log.DebugFormat("Command [{0}] for file [{1}] finished successfully.", command.Name, lastFileInfo.Name);
        return true;
      }

      if (IsLogErrorEnabled)
        Log.ErrorFormat("Command [{0}] for file [{1}] finished with error code [{2}].", command.Name, lastFileInfo.Name, response.ErrorCodeString);

      _syncErrorCollector.AddDeviceFileError(lastFileInfo.Name, response.ErrorCodeString);
      return false;
    }

    #endregion
  }
}
