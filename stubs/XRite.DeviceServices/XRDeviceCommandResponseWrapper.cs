// Stand-in for the X-Rite Device Services SDK: the simulated device's answer to a command.
namespace XRite.DeviceServices
{
    public class XRDeviceCommandResponseWrapper : IXRDeviceCommandResponseWrapper
    {
        public const string SuccessCode = "Success";

        private readonly XRMeasurementSetWrapper _measurementSet;

        internal XRDeviceCommandResponseWrapper(IXRDeviceCommandWrapper command, string errorCode, IXRDataWrapper data, XRMeasurementSetWrapper measurementSet)
        {
            Command = command;
            ErrorCodeString = errorCode;
            Data = data;
            _measurementSet = measurementSet;
        }

        public IXRDeviceCommandWrapper Command { get; private set; }

        public bool IsSuccess
        {
            get { return ErrorCodeString == SuccessCode; }
        }

        public string ErrorCodeString { get; private set; }

        public IXRDataWrapper Data { get; private set; }

        public IXRMeasurementSetWrapper CopyMeasurementSetWrapper()
        {
            return _measurementSet == null ? null : _measurementSet.Copy();
        }

        /// <summary>
        /// Releases the response's reference to its command.
        /// </summary>
        public void Dispose()
        {
            Command.Dispose();
        }
    }
}
