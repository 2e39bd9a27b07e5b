using System.IO;
using System.Reflection;
using log4net;
using WelroLio.Core.Config;
using XRite.DeviceServices;

namespace WelroLio.Core.Device
{
    [InjectedSingleton]
    public class DeviceFactory : IDeviceFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IXRDeviceCommandWrapper CreateCommandWrapper(string commandName)
        {
            return new XRDeviceCommandWrapper(commandName);
        }

        public IXRDataWrapper CreateData(string filePath)
        {
            try
            {
                return new XRDataWrapper(filePath);
            }
            catch (IOException ex)
            {
                Log.ErrorFormat("Unable to read device data file [{0}]: {1}", filePath, ex.Message);
                return null;
            }
        }
    }
}
