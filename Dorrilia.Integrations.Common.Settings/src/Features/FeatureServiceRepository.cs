/*
 * Reads feature flags for the current tenant from a REST feature service. The constructor wires a
 * reactive chain: each data source update sets the base URL and resubscribes to tokens. Each
 * validated token then sets the tenant id and publishes messages that ask for a version check or a
 * write-back flag re-check. Every query formats a URL from the base URL, tenant id and flag id,
 * and runs it through ExecuteAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using RestSharp;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using System.Reactive.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Messages;
using Newtonsoft.Json;
using Dorrilia.Integrations.Common.Messages;

namespace Dorrilia.Integrations.Common.Settings.Features
{
	public class FeatureServiceRepository : IFeatureServiceRepository
	{
		internal const string FeaturesUrl = "{0}/{1}/features/";
		internal const string FeatureUrl = "{0}/{1}/features/{2}/";
		internal const string AddInVersionFeatureFlagName = "excelversionsupport.officeaddin.flag";
		internal const string WriteBackSupportFeatureFlagName = "writeback.officeaddin.flag";
		private string _featureServiceUrl;
		/// <summary>
		/// Disposed and replaced on every data source update, so only the latest authentication
		/// repository's tokens reach the client.
		/// </summary>
		private IDisposable _tokenSubscription;
		private readonly IFeaturesServiceClientFactory _featureServiceClientFactory;
		private readonly ILoggingProxy _log;
		/// <summary>
		/// Null until the first token validates; string.Format turns a null tenant into an empty
		/// path segment.
		/// </summary>
		private string _tenantId;

		public FeatureServiceRepository(IReactiveMessageQueue messageQueue, IFeaturesServiceClientFactory featureServiceClientFactory, Func<IAuthenticationRepository> authRepoFactory, IObservable<IDataSourceSettings> dataSourceSettingsStream, ILoggingFactory<FeatureServiceRepository> loggingFactory)
		{
			_log = loggingFactory.Create();
			_featureServiceClientFactory = featureServiceClientFactory;
			
			dataSourceSettingsStream.Subscribe(d =>
			{
				_featureServiceUrl = d.FeaturesUrl;
				_tokenSubscription?.Dispose();
				_tokenSubscription = authRepoFactory().TokenStream.Subscribe(async token =>
				{
					// The shared client is authenticated before validation, so it carries the new
					// token even when validation then fails.
					_featureServiceClientFactory.GetRestClient().Authenticate(token);
					IUserInfo userInfo = null;
					try
					{
						userInfo = await authRepoFactory().ValidateAuthentication(token);
					}
					catch (Exception e)
					{
						// A failed validation is only logged: userInfo stays null and neither
						// message is published.
						_log.Error("ERROR Validating token",e);
					}
					
					if (userInfo != null)
					{
						// The version check is published only when the customer id differs from
						// the last one seen, which includes the first validated token.
						if (_tenantId != userInfo.CustomerGuid)
						{
							_tenantId = userInfo.CustomerGuid;
							messageQueue.Publish(new CheckApplicationVersionMessage());
						}
						
						messageQueue.Publish(new ReevaluateFeatureToggleMessage(WriteBackSupportFeatureFlagName));
					}
				});
			});
		}

		public async Task<ApplicationVersionSupport> GetServiceAddinVersionInfo(CancellationToken cancellationToken = default(CancellationToken))
		{
			var featureServiceResponseData = await GetFeatureServiceResponseDataAsync(AddInVersionFeatureFlagName, cancellationToken);
			// When the wrapped value is null, an empty ApplicationVersionSupport is returned;
			// otherwise the response's Value string is deserialized.
			return featureServiceResponseData.Value == null ? new ApplicationVersionSupport() : JsonConvert.DeserializeObject<ApplicationVersionSupport>(featureServiceResponseData.Value.Value);
		}

		public async Task<ResultWrapper<FeatureServiceResponseData>> GetFeatureServiceResponseDataAsync(string featureFlagId, CancellationToken cancellationToken)
		{
			return await ExecuteAsync<FeatureServiceResponseData>(_featureServiceClientFactory.GetRestClient(), FeatureUrl, _tenantId, featureFlagId, cancellationToken);
		}
		
		public async Task<ResultWrapper<T>> GetJsonFeatureValueAsync<T>(string featureFlagId, CancellationToken cancellationToken = default(CancellationToken))
		{
			var responseResult = await GetFeatureServiceResponseDataAsync(featureFlagId, cancellationToken);

			if (responseResult.TryGetValue(out var featureFlagResponse))
			{
				// Succeeds only when the service labels the flag JSON; any other type gives Error
				// without parsing.
				return featureFlagResponse.Type == "JSON"
					? new ResultWrapper<T>(true, JsonConvert.DeserializeObject<T>(featureFlagResponse.Value))
					: ResultWrapper<T>.Error;
			}

			return ResultWrapper<T>.Error;
		}

		public async Task<ResultWrapper<bool>> GetBooleanFeatureValueAsync(string featureFlagId, CancellationToken cancellationToken = default(CancellationToken))
		{
			var responseResult = await GetFeatureServiceResponseDataAsync(featureFlagId, cancellationToken);

			if (responseResult.TryGetValue(out var featureFlagResponse))
			{
				// Uses the same rule with BOOL, and the Value string is parsed as JSON text such
				// as true or false.
				return featureFlagResponse.Type == "BOOL"
					? new ResultWrapper<bool>(true, JsonConvert.DeserializeObject<bool>(featureFlagResponse.Value))
					: ResultWrapper<bool>.Error;
			}

			return ResultWrapper<bool>.Error;
		}

		public async Task<ResultWrapper<T>> GetFeatureValueAsync<T>(string featureFlagId, CancellationToken cancellationToken = default(CancellationToken))
		{
			var responseResult = await GetFeatureServiceResponseDataAsync(featureFlagId, cancellationToken);
			
			if (responseResult.TryGetValue(out var featureFlagResponse))
			{
				// There is no type check here: the Value string is deserialized as T whatever type
				// the service reports.
				return new ResultWrapper<T>(true, JsonConvert.DeserializeObject<T>(featureFlagResponse.Value));
			}

			return ResultWrapper<T>.Error;
		}
		
		public async Task<Features> GetServiceFeaturesInfo(CancellationToken cancellationToken = default(CancellationToken))
		{
			// FeaturesUrl has no {2}, so the empty name is ignored and the request targets the
			// tenant's whole feature list.
			var features = await ExecuteAsync<Features>(_featureServiceClientFactory.GetRestClient(), FeaturesUrl, _tenantId, string.Empty, cancellationToken);
			return features.Value;
		}
		
		public async Task<ResultWrapper<T>> ExecuteAsync<T>(IRestClient client, string featureUrl, string tenantId, string featureName, CancellationToken cancellationToken) where T : new()
		{
			var request = new RestRequest(string.Format(featureUrl, _featureServiceUrl, tenantId, featureName), Method.GET);
			var completionSource = new TaskCompletionSource<IRestResponse>();

			// The callback-based RestSharp call is bridged to a task: the callback completes
			// completionSource with the raw response.
			var asyncHandle = client.ExecuteAsync<RestResponse>(request, response =>
			{
				completionSource.SetResult(response);
			});
			// Cancelling aborts the running request, and the registration is disposed when the
			// using block ends.
			using (cancellationToken.Register(() =>
			{
				asyncHandle.Abort();
			}))
			{
				var response = await completionSource.Task;
				if (response.IsSuccessful)
				{
					return new ResultWrapper<T>(true, JsonConvert.DeserializeObject<T>(response.Content));
				}
				// A non-success status is logged with its status code and returned as
				// ResultWrapper.Error instead of being thrown.
				_log.Error($"ExecuteAsync failed. ResultResponse:{response.StatusCode.ToString()}");
				return ResultWrapper<T>.Error;
			}
		}
	}
}
