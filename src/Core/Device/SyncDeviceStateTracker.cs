/*
 * Tracks the first device from the device center whose branding supports file synchronization, and
 * exposes it as the active device only while it is available to the application. Each
 * device-center update compares that device with the previous update's snapshot and raises
 * property-change notifications. Commands go only to the active device. A command requested while
 * there is no active device ID is cloned and held, then sent once a device with the same ID
 * becomes available; if a different device appears instead, an exception is thrown. Listening
 * starts in the constructor and stops in OnDispose.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.Device;
using WelroLio.Core.StateTrackers;
using WelroLio.Core.Utility;
using WelroLio.Capsure.Core.Config;
using XRite.DeviceServices;

namespace WelroLio.Capsure.Core.Device
{
  /// <summary>
  /// Listens for changes in device connectivity state and exposes those through a simple API.
  /// </summary>
  [InjectedSingleton]
  public class SyncDeviceStateTracker : ViewModelBase, ISyncDeviceStateTracker
  {
    #region Logging

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Both flags are read once, when the type is initialized, so later changes to the log level
    /// are not seen by this class.
    /// </summary>
    private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
    private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

    #endregion



    #region Events

    public event Action DeviceStateChanged;

    #endregion



    #region Constants

    /// <summary>
    /// Command name that RebootDevice passes to the device factory.
    /// </summary>
    private const string RebootCommandName = "Reboot";

    #endregion



    #region Private fields

    private readonly IDeviceCenter _deviceCenter;
    private readonly IDeviceFactory _deviceFactory;

    /// <summary>
    /// Snapshot from the previous update; SetActiveDeviceWithDevices compares the new device state
    /// against these three fields to decide whether to notify.
    /// </summary>
    private bool _lastHasDevices;
    private string _lastDeviceId;
    private bool _lastDeviceIsAvailableState;
    /// <summary>
    /// At most one pending command; a new request made while no device is active replaces any
    /// earlier one.
    /// </summary>
    private DeviceAvailableCommandHolder _deviceAvailableCommandHolder;

    #endregion



    #region Constructor

    public SyncDeviceStateTracker(IDeviceCenter deviceCenter, IDeviceFactory deviceFactory, IAppLevelModelBase appLevelModel, IDeviceSyncOptionsModel deviceSyncOptionsModel)
    {
      _deviceCenter = deviceCenter;
      _deviceFactory = deviceFactory;

      ConfigureLogging(appLevelModel.Title, deviceSyncOptionsModel.IsLowestLevelXRDLoggingEnabled);
      RegisterListeners();
    }

    #endregion



    #region Initialization

    /// <summary>
    /// The device-services log always goes to a file named after the app title (a title "App" gives
    /// "App.log"). Its level is changed only when this class's debug logging is on, and is then set
    /// to debug or info depending on the sync option.
    /// </summary>
    private static void ConfigureLogging(string appName, bool isLowestLevelXRDLoggingEnabled)
    {
      XRLogWrapper.SetOutputFile(appName + ".log");

      if (IsLogDebugEnabled)
      {
        var logLevel = isLowestLevelXRDLoggingEnabled ? XRLogLevel.LOG_DEBUG : XRLogLevel.LOG_INFO;
        if (IsLogDebugEnabled)
          Log.DebugFormat("Setting XRD logging level to [{0}].", logLevel);
        XRLogWrapper.SetLevel(logLevel);
      }
    }

    private void RegisterListeners()
    {
      _deviceCenter.DeviceUpdateReceived += OnDeviceUpdateReceived;
    }

    protected override void OnDispose()
    {
      _deviceCenter.DeviceUpdateReceived -= OnDeviceUpdateReceived;
    }

    #endregion



    #region Public properties

    /// <summary>
    /// Set only by the update handling; it is null when no syncing-capable device is present or
    /// that device is not available.
    /// </summary>
    public IDevice ActiveDevice { get; private set; }
    public bool HasActiveDevice { get { return ActiveDevice != null; } }

    /// <summary>
    /// Guard for the getters below: callers must test HasActiveDevice first, otherwise an
    /// ApplicationException is thrown.
    /// </summary>
    private void CheckHasActiveDevice()
    {
      if (!HasActiveDevice)
        throw new ApplicationException("Must check HasActiveDevice first!");
    }

    public IDeviceInfo ActiveDeviceInfo
    {
      get
      {
        CheckHasActiveDevice();
        return ActiveDevice;
      }
    }

    public string ActiveDeviceId
    {
      get
      {
        CheckHasActiveDevice();
        return ActiveDevice.DeviceId;
      }
    }

    /// <summary>
    /// Never throws, because the &amp;&amp; reads ActiveDeviceId only after HasActiveDevice is
    /// true.
    /// </summary>
    public bool HasActiveDeviceId
    {
      get { return HasActiveDevice && !String.IsNullOrEmpty(ActiveDeviceId); }
    }

    public bool IsActiveDeviceCalibrating
    {
      get
      {
        CheckHasActiveDevice();
        return ActiveDevice.IsCalibrating;
      }
    }

    #endregion



    #region Update handling

    /// <summary>
    /// The state is reconciled first, which may also send a pending command. Then, for
    /// PropertyChanged updates where ProcessDeviceUpdate returned false, the four device-derived
    /// properties are notified and DeviceStateChanged is raised asynchronously.
    /// </summary>
    private void OnDeviceUpdateReceived(IDevice device, XRDeviceCenterDeviceChangeType changeType)
    {
      var wasActiveDeviceRemoved = ProcessDeviceUpdate();

      if (changeType == XRDeviceCenterDeviceChangeType.PropertyChanged && !wasActiveDeviceRemoved)
      {
        NotifyPropertyChanged(nameof(ActiveDeviceInfo));
        NotifyPropertyChanged(nameof(ActiveDeviceId));
        NotifyPropertyChanged(nameof(HasActiveDeviceId));
        NotifyPropertyChanged(nameof(IsActiveDeviceCalibrating));

        DelegateHelper.BeginInvoke(DeviceStateChanged);
      }
    }

    /// <summary>
    /// Returns true if the active device state changed and listeners were notified, otherwise false.
    /// </summary>
    private bool ProcessDeviceUpdate()
    {
      // Example: the last snapshot has no devices, and an update brings an available syncing
      // device. _lastHasDevices is false and isDeviceAvailable is true, so needsNotify is true and
      // every public property is notified.
      var needsNotify = _deviceCenter.HasDevices ? SetActiveDeviceWithDevices() : SetActiveDeviceWithNoDevices();
      if (needsNotify)
        NotifyAllPublicPropertiesChanged();

      // Reads the availability just stored by the branch above, so a pending command is tried only
      // when the tracked device is available now.
      if (_lastDeviceIsAvailableState)
        ProcessDeviceAvailableCommandHolder();

      return needsNotify;
    }

    private bool SetActiveDeviceWithNoDevices()
    {
      var wasActiveDeviceRemoved = false;
      // Returns true only when the previous snapshot held a device ID that was available. Every
      // other case returns false, and the snapshot is cleared.
      var hadPreviousDevice = !String.IsNullOrEmpty(_lastDeviceId) && _lastDeviceIsAvailableState;
      if (hadPreviousDevice)
        wasActiveDeviceRemoved = true;

      _lastHasDevices = false;
      _lastDeviceId = null;
      _lastDeviceIsAvailableState = false;

      ActiveDevice = null;
      return wasActiveDeviceRemoved;
    }

    private bool SetActiveDeviceWithDevices()
    {
      // Only the first device that supports file synchronization is considered. If there is none,
      // the no-devices path runs even though other devices exist.
      var device = _deviceCenter.Devices.FirstOrDefault(x => x.Branding.SupportsFileSynchronization);
      if (device == null)
        return SetActiveDeviceWithNoDevices();

      var deviceId = device.DeviceId;

      // It's critical to grab this here and assign it to a variable; because the device status will change
      //  quickly when it's calibrating, any subsequent device state checks would possibly be off.
      var isDeviceAvailable = device.IsAvailableToApplication;

      // Example: last available true and now false gives wasDeviceStateChanged true, so listeners
      // are notified and ActiveDevice becomes null. Last false with _lastHasDevices true and now
      // false gives no notification.
      var wasPreviouslyDisconnected = (!_lastHasDevices && isDeviceAvailable);
      var wasDeviceStateChanged = (_lastDeviceIsAvailableState != isDeviceAvailable);
      var needsNotify = wasPreviouslyDisconnected || wasDeviceStateChanged;

      _lastHasDevices = true;
      _lastDeviceId = deviceId;
      _lastDeviceIsAvailableState = isDeviceAvailable;

      // The device is kept as ActiveDevice only while its captured availability is true.
      ActiveDevice = _lastDeviceIsAvailableState ? device : null;
      return needsNotify;
    }

    /// <summary>
    /// Called only when the snapshot says the device is available, so ActiveDevice is non-null and
    /// the ActiveDeviceId getters below do not throw. If the IDs differ, an empty active ID means
    /// keep waiting, while any other ID throws.
    /// </summary>
    private void ProcessDeviceAvailableCommandHolder()
    {
      if (_deviceAvailableCommandHolder != null)
      {
        var deviceId = _deviceAvailableCommandHolder.DeviceId;
        if (!String.Equals(ActiveDeviceId, deviceId))
        {
          if (!HasActiveDeviceId)
          {
            if (IsLogDebugEnabled)
              Log.DebugFormat("Waiting for device ID [{0}] to become available, but current available device ID is empty.", deviceId);
            return;
          }

          if (IsLogErrorEnabled)
            Log.ErrorFormat("Was waiting for device ID [{0}] to become available, but found device ID [{1}] instead!", deviceId, ActiveDeviceId);
          throw new ApplicationException("A different device became available than expected, which is unsupported.");
        }

        // The holder is cleared before sending, so a later update cannot send the same command
        // again.
        var deviceAvailableCommandHolderCopy = _deviceAvailableCommandHolder;
        _deviceAvailableCommandHolder = null;

        if (IsLogDebugEnabled)
          Log.DebugFormat("Was waiting for device ID [{0}] to become available, processing command [{1}] now ...", deviceId, deviceAvailableCommandHolderCopy.Command.Name);
        _deviceCenter.SendCommand(ActiveDevice, deviceAvailableCommandHolderCopy.Command, deviceAvailableCommandHolderCopy.EndAction, deviceAvailableCommandHolderCopy.CommandCompletedDelegateType);
      }
    }

    /// <summary>
    /// Keeps the arguments of one deferred SendCommand call until the matching device becomes
    /// available.
    /// </summary>
    private class DeviceAvailableCommandHolder
    {
      public DeviceAvailableCommandHolder(string deviceId, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType)
      {
        DeviceId = deviceId;
        Command = command;
        EndAction = endAction;
        CommandCompletedDelegateType = commandCompletedDelegateType;
      }

      public string DeviceId { get; private set; }
      public IXRDeviceCommandWrapper Command { get; private set; }
      public Delegate EndAction { get; private set; }
      public CommandCompletedDelegateTypes CommandCompletedDelegateType { get; private set; }
    }

    #endregion



    #region Query methods

    public IDevice GetDevice(string deviceName)
    {
      return _deviceCenter.GetDevice(deviceName);
    }

    /// <summary>
    /// Checks the device's current availability directly rather than the stored snapshot, and
    /// returns false for any ID other than the active one.
    /// </summary>
    public bool IsDeviceAvailable(string deviceId)
    {
      if (!HasActiveDeviceId)
        return false;

      if (!ActiveDeviceId.Equals(deviceId))
        return false;

      return ActiveDevice.IsAvailableToApplication;
    }

    #endregion



    #region Command sending

    public bool SendCommandToDevice(string deviceId, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType)
    {
      // Uses the device center's default timeout; the -1 is ignored because useCustomTimeout is
      // false.
      return SendCommandToDevice(deviceId, command, endAction, commandCompletedDelegateType, false, -1);
    }

    /// <summary>
    /// An empty ID returns false. With no active device ID, the command is held and false is
    /// returned; a later update sends it and the result of that call is not reported back. A
    /// mismatched ID throws. Otherwise the command is sent, with the timeout overload only when one
    /// was requested.
    /// </summary>
    private bool SendCommandToDevice(string deviceId, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType, bool useCustomTimeout, int commandTimeoutMs)
    {
      if (String.IsNullOrEmpty(deviceId))
      {
        // This can happen if there's a cancellation between scheduling and sending of commands.
        if (IsLogErrorEnabled)
          Log.ErrorFormat("Sending command [{0}] was requested for an empty or null device ID.", command.Name);
        return false;
      }

      if (!HasActiveDeviceId)
      {
        // We must own this command since we must keep it in a member for when the device becomes available again.
        var clonedCommand = new XRDeviceCommandWrapper(command.Pointer, false);
        if (IsLogDebugEnabled)
          Log.DebugFormat("Sending command [{0}] was requested for device ID [{1}], but it's not available; caching request ...", command.Name, deviceId);
        // Overwrites any earlier pending request.
        _deviceAvailableCommandHolder = new DeviceAvailableCommandHolder(deviceId, clonedCommand, endAction, commandCompletedDelegateType);
        return false;
      }

      if (!ActiveDeviceId.Equals(deviceId))
      {
        if (IsLogDebugEnabled)
          Log.DebugFormat("Sending command [{0}] was requested for device ID [{1}], but found device ID [{2}] instead.", command.Name, deviceId, ActiveDeviceId);
        throw new ApplicationException("Sending commands to devices other than the active one is unsupported.");
      }
      return useCustomTimeout
               ? _deviceCenter.SendCommand(ActiveDevice, command, endAction, commandCompletedDelegateType, commandTimeoutMs)
               : _deviceCenter.SendCommand(ActiveDevice, command, endAction, commandCompletedDelegateType);
    }

    public bool SendCommandToDevice(string deviceId, IXRDeviceCommandWrapper command, Action<IXRDeviceCommandResponseWrapper> endAction)
    {
      return SendCommandToDevice(deviceId, command, endAction, CommandCompletedDelegateTypes.FuncNoReturn);
    }

    /// <summary>
    /// Same as the overload above, but passes commandTimeoutMs, in milliseconds, to the device
    /// center.
    /// </summary>
    public bool SendCommandToDevice(string deviceId, IXRDeviceCommandWrapper command, Action<IXRDeviceCommandResponseWrapper> endAction, int commandTimeoutMs)
    {
      return SendCommandToDevice(deviceId, command, endAction, CommandCompletedDelegateTypes.FuncNoReturn, true, commandTimeoutMs);
    }

    public bool SendCommandNamed(string deviceId, string commandName, Action<IXRDeviceCommandResponseWrapper> endAction)
    {
      // The created wrapper is disposed when the send returns; if the command was deferred, the
      // clone made above is what stays held.
      using (var command = _deviceFactory.CreateCommandWrapper(commandName))
        return SendCommandToDevice(deviceId, command, endAction, CommandCompletedDelegateTypes.FuncNoReturn);
    }

    public bool RebootDevice(string deviceId, Action<IXRDeviceCommandResponseWrapper> endAction)
    {
      return SendCommandNamed(deviceId, RebootCommandName, endAction);
    }

    #endregion
  }
}
