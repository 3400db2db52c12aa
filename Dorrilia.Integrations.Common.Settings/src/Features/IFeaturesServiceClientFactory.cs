/*
 * Contract to get a RestSharp client, or set the one to hand out.
 */
using RestSharp;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IFeaturesServiceClientFactory
    {
        IRestClient GetRestClient();
        void SetRestClient(IRestClient client);
    }

}
