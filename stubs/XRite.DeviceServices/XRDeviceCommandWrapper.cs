// Stand-in for the X-Rite Device Services SDK: a command to send to the simulated device. The command lives
// as long as a wrapper holds a reference to it; each wrapper releases its reference when disposed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace XRite.DeviceServices
{
    public class XRDeviceCommandWrapper : IXRDeviceCommandWrapper
    {
        private readonly CommandState _state;
        private bool _isDisposed;

        public XRDeviceCommandWrapper(string name)
        {
            _state = new CommandState { Name = name, ReferenceCount = 1 };
            _state.Handle = GCHandle.Alloc(_state);
        }

        /// <summary>
        /// Wraps the command behind <paramref name="pointer"/>: with <paramref name="attach"/> the wrapper takes over
        /// a reference its caller holds, otherwise it holds a reference of its own.
        /// </summary>
        public XRDeviceCommandWrapper(IntPtr pointer, bool attach)
        {
            _state = (CommandState)GCHandle.FromIntPtr(pointer).Target;
            if (!attach)
            {
                lock (_state)
                    _state.ReferenceCount++;
            }
        }

        public IntPtr Pointer
        {
            get { return GCHandle.ToIntPtr(_state.Handle); }
        }

        public string Name
        {
            get { return _state.Name; }
        }

        public IXRDataWrapper Data
        {
            get { return _state.Data; }
            set { _state.Data = value; }
        }

        public string DeviceNameOfResponse
        {
            get { return _state.DeviceName; }
            internal set { _state.DeviceName = value; }
        }

        internal IDictionary<string, string> Arguments
        {
            get { return _state.Arguments; }
        }

        public void SetArgument(string name, string value)
        {
            lock (_state)
                _state.Arguments[name] = value;
        }

        public string GetArgumentStringValue(string name)
        {
            lock (_state)
            {
                string value;
                return _state.Arguments.TryGetValue(name, out value) ? value : null;
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            lock (_state)
            {
                if (--_state.ReferenceCount == 0)
                    _state.Handle.Free();
            }
        }

        private class CommandState
        {
            public GCHandle Handle;
            public int ReferenceCount;
            public string Name;
            public string DeviceName;
            public IXRDataWrapper Data;
            public readonly Dictionary<string, string> Arguments = new Dictionary<string, string>();
        }
    }
}
