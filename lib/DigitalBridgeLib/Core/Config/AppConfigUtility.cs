/*
 * Answers whether the app's configuration declares a WCF client endpoint with a given name, by
 * reading the system.serviceModel/client section.
 */
using System.Configuration;
using System.Linq;
using System.ServiceModel.Configuration;

namespace WelroLio.Core.Config
{
    [InjectedSingleton]
    public class AppConfigUtility : IAppConfigUtility
    {
        public bool HasConfiguredEndpoint(string endpointConfigurationName)
        {
            var clientSection = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            // A missing section, or one of another type, yields false; names must match exactly,
            // including case.
            return clientSection != null
                   && clientSection.Endpoints.Cast<ChannelEndpointElement>().Any(endpoint => endpoint.Name == endpointConfigurationName);
        }
    }
}
