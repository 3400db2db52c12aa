/*
 * Holds a single IRestClient that callers set and read back; GetRestClient returns null until
 * SetRestClient has been called.
 */
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Newtonsoft.Json;
using RestSharp;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public class FeaturesServiceClientFactory : IFeaturesServiceClientFactory
    {
        private IRestClient _underLyingClient;
        public IRestClient GetRestClient()
        {
            return _underLyingClient;
        }

        public void SetRestClient(IRestClient client)
        {
            _underLyingClient = client;
        }
    }
}
