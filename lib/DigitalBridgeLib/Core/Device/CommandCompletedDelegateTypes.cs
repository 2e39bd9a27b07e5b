namespace WelroLio.Core.Device
{
    /// <summary>
    /// The form of the end action given with a device command.
    /// </summary>
    public enum CommandCompletedDelegateTypes
    {
        /// <summary>An <c>Action&lt;IXRDeviceCommandResponseWrapper&gt;</c>, called with the response (null at device departure).</summary>
        FuncNoReturn
    }
}
