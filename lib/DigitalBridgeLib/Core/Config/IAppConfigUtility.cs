namespace WelroLio.Core.Config
{
    public interface IAppConfigUtility
    {
        /// <summary>
        /// Whether the app's configuration file declares a web service client endpoint with the name.
        /// </summary>
        bool HasConfiguredEndpoint(string endpointConfigurationName);
    }
}
