using System.ServiceModel;

namespace WelroLio.Core.Web
{
    public interface IUrlLogic
    {
        /// <summary>
        /// The security mode a web service binding needs for the URL: transport security for https, none otherwise.
        /// </summary>
        BasicHttpSecurityMode GetDefaultSecurityModeForUrl(string url);

        /// <summary>
        /// The web page where the device with the ID is registered.
        /// </summary>
        string GetDeviceBasedRegistrationUrl(string deviceId);
    }
}
