/*
 * Tracks the devices reported by SimulatedDevice and relays device changes and command responses
 * onto the dispatcher. Start subscribes to DeviceChanged, reports a device that is already
 * connected as added, then starts the source. Each change is passed through SafeDispatch into
 * UpdateDevice, which keeps _devices in step and raises DeviceUpdateReceived. SendCommand passes a
 * command to the device's SimulatedDevice with a callback that dispatches EndCommand; EndCommand
 * hands the response to the caller's end action, then disposes it. Disposing the center
 * unsubscribes from DeviceChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using WelroLio.Core.UI;
using WelroLio.Core.Utility;
using XRite.DeviceServices;

namespace WelroLio.Core.Device
{
    /// <summary>
    /// Keeps the devices XRD reports and sends commands to them; device updates and command end actions are
    /// called back on the dispatcher, in the order XRD reported them.
    /// </summary>
    [InjectedSingleton]
    public class DeviceCenter : DisposableBase, IDeviceCenter
    {
        #region Logging

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The log levels are read once, when the type loads, so changing them at run time does not
        /// affect these checks.
        /// </summary>
        private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        #endregion

        /// <summary>
        /// Timeout passed on by the overload that takes none.
        /// </summary>
        private const int DefaultCommandTimeoutMs = -1;

        private readonly IDispatcherWrapper _dispatcherWrapper;
        private readonly List<IDevice> _devices = new List<IDevice>();
        /// <summary>
        /// Guards Start, so a second call does not subscribe again and deliver every device event
        /// twice.
        /// </summary>
        private bool _isStarted;

        public event Action<IDevice, XRDeviceCenterDeviceChangeType> DeviceUpdateReceived;

        public DeviceCenter(IDispatcherWrapper dispatcherWrapper)
        {
            _dispatcherWrapper = dispatcherWrapper;
        }

        #region Devices

        public bool HasDevices
        {
            get { return _devices.Count > 0; }
        }

        public IEnumerable<IDevice> Devices
        {
            // Returns a copy, so a caller can enumerate it while UpdateDevice changes the list.
            get { return _devices.ToList(); }
        }

        public IDevice GetDevice(string deviceName)
        {
            // Returns the first device with that name, or null when none matches.
            return _devices.FirstOrDefault(d => d.Name == deviceName);
        }

        public void Start()
        {
            if (_isStarted)
                return;

            _isStarted = true;
            // Subscribing before reading Connected means a device that arrives in between is still
            // reported; UpdateDevice ignores the resulting second DeviceAdded.
            SimulatedDevice.DeviceChanged += OnDeviceChanged;

            var connectedDevice = SimulatedDevice.Connected;
            if (connectedDevice != null)
                OnDeviceChanged(connectedDevice, XRDeviceCenterDeviceChangeType.DeviceAdded);
            SimulatedDevice.Start();
        }

        protected override void OnDispose()
        {
            SimulatedDevice.DeviceChanged -= OnDeviceChanged;
        }

        private void OnDeviceChanged(SimulatedDevice xrDevice, XRDeviceCenterDeviceChangeType changeType)
        {
            _dispatcherWrapper.SafeDispatch(() => UpdateDevice(xrDevice, changeType), true);
        }

        private void UpdateDevice(SimulatedDevice xrDevice, XRDeviceCenterDeviceChangeType changeType)
        {
            // A device is matched by its SimulatedDevice reference, not by its name or ID.
            var device = _devices.OfType<Device>().FirstOrDefault(d => d.XRDevice == xrDevice);
            switch (changeType)
            {
                case XRDeviceCenterDeviceChangeType.DeviceAdded:
                    // A repeated add for a known device is ignored and raises no event.
                    if (device != null)
                        return;
                    device = new Device(xrDevice) { IsAvailableToApplication = true };
                    _devices.Add(device);
                    break;
                case XRDeviceCenterDeviceChangeType.DeviceRemoved:
                    // A removal for an unknown device is ignored.
                    if (device == null)
                        return;
                    _devices.Remove(device);
                    // The flag lets code that still holds the removed IDevice tell that it is
                    // gone.
                    device.IsAvailableToApplication = false;
                    break;
                default:
                    // Other change types raise the event only for a device already known, and
                    // leave the list unchanged.
                    if (device == null)
                        return;
                    break;
            }

            if (IsLogInfoEnabled)
                Log.InfoFormat("Device [{0}] ID [{1}]: {2}.", device.Name, device.DeviceId, changeType);
            // The event is raised after the list is updated, so handlers see an added device in
            // Devices and no longer see a removed one.
            DelegateHelper.BeginInvoke(DeviceUpdateReceived, device, changeType);
        }

        #endregion

        #region Commands

        public bool SendCommand(IDevice device, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType)
        {
            return SendCommand(device, command, endAction, commandCompletedDelegateType, DefaultCommandTimeoutMs);
        }

        public bool SendCommand(IDevice device, IXRDeviceCommandWrapper command, Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType, int commandTimeoutMs)
        {
            if (IsLogDebugEnabled)
                Log.DebugFormat("Sending command [{0}] to device [{1}] ...", command.Name, device.Name);

            // The cast needs a Device created by this class; any other IDevice implementation
            // throws InvalidCastException. The response callback goes through the dispatcher, so
            // EndCommand runs there.
            var isSent = ((Device)device).XRDevice.SendCommand(command, commandTimeoutMs,
                response => _dispatcherWrapper.SafeDispatch(() => EndCommand(endAction, commandCompletedDelegateType, response), true));

            // A failed send is logged and reported to the caller through the return value.
            if (!isSent)
                Log.ErrorFormat("Command [{0}] could not be sent to device [{1}].", command.Name, device.Name);
            return isSent;
        }

        private static void EndCommand(Delegate endAction, CommandCompletedDelegateTypes commandCompletedDelegateType, IXRDeviceCommandResponseWrapper response)
        {
            try
            {
                switch (commandCompletedDelegateType)
                {
                    case CommandCompletedDelegateTypes.FuncNoReturn:
                        // The end action must be an Action<IXRDeviceCommandResponseWrapper>; any
                        // other delegate type throws InvalidCastException, and the response is
                        // still disposed.
                        DelegateHelper.BeginInvoke((Action<IXRDeviceCommandResponseWrapper>)endAction, response);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("commandCompletedDelegateType");
                }
            }
            finally
            {
                // The response is disposed once the end action has been handed it; a null
                // response, as at device departure, is skipped.
                if (response != null)
                    response.Dispose();
            }
        }

        #endregion
    }
}
