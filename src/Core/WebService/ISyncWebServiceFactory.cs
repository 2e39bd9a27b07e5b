/*
 * Supplies an ISyncWebServiceClient through a property.
 */
using System.ServiceModel;

namespace WelroLio.Capsure.Core.WebService
{
    public interface ISyncWebServiceFactory
    {
        ISyncWebServiceClient SyncWebServiceClient { get; }
    }
}
