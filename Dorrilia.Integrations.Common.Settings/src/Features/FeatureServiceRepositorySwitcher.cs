/*
 * Routes both flag lookups through one selected repository. Each public method wraps its call in a
 * delegate and hands it to TryFallBackToRelayProxy. That method invokes the delegate with the
 * repository from _selectedFeatureServiceRepository and awaits the result. That property always
 * yields the LaunchDarkly repository it was given, so results and failures come straight from it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Newtonsoft.Json;
using RestSharp;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public class FeatureServiceRepositorySwitcher : IFeatureServiceRepository
    {
        private readonly LaunchDarklyFeatureServiceRepository _launchDarklyFeatureServiceRepository;
        private readonly IApplicationSettingsRepository _applicationSettingsRepository;

        /// <summary>
        /// Evaluated on every read; because both lookups go through the delegate, changing this
        /// property alone redirects them together.
        /// </summary>
        private IFeatureServiceRepository _selectedFeatureServiceRepository =>
            _launchDarklyFeatureServiceRepository;

        public FeatureServiceRepositorySwitcher(
            LaunchDarklyFeatureServiceRepository launchDarklyFeatureServiceRepository,
            LaunchDarklyRelayProxyToggle launchDarklyRelayProxyToggle,
            IApplicationSettingsRepository applicationSettingsRepository)
        {
            _launchDarklyFeatureServiceRepository = launchDarklyFeatureServiceRepository;
            _applicationSettingsRepository = applicationSettingsRepository;
        }
        
        public Task<ResultWrapper<T>> GetJsonFeatureValueAsync<T>(string featureFlagId, CancellationToken cancellationToken = default)
        {
            // The cancellation token is captured in the delegate so it reaches the repository's
            // own method.
            return TryFallBackToRelayProxy(r => r.GetJsonFeatureValueAsync<T>(featureFlagId, cancellationToken),
                cancellationToken);
        }

        public Task<ResultWrapper<bool>> GetBooleanFeatureValueAsync(string featureFlagId, CancellationToken cancellationToken = default)
        {
            return TryFallBackToRelayProxy(r => r.GetBooleanFeatureValueAsync(featureFlagId, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// The delegate is awaited inside an async method, so even an exception it throws
        /// synchronously comes back as a faulted task.
        /// </summary>
        private async Task<ResultWrapper<T>> TryFallBackToRelayProxy<T>(
            Func<IFeatureServiceRepository,Task<ResultWrapper<T>>> resultGen,
            CancellationToken cancellationToken)
        {

            return await resultGen(_selectedFeatureServiceRepository);
        }
    }
}
