/*
 * Resolves a feature toggle's boolean value asynchronously from feature information fetched
 * through a repository factory. It defaults to enabled when that information has no add-in feature
 * list or no entry with the toggle's name.
 */
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;
using FeatureToggle.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    internal class ServiceFeatureToggleProvider : IAsyncBooleanToggleProvider
    {
        private readonly Func<IFeatureServiceRepository> _featureServiceFactory;

        public ServiceFeatureToggleProvider(Func<IFeatureServiceRepository> featureServiceFactory)
        {
            _featureServiceFactory = featureServiceFactory ?? throw new ArgumentNullException(nameof(featureServiceFactory));
        }

        public async Task<bool> EvaluateBooleanToggleValueAsync(IFeatureToggle toggle)
        {
            // Toggles of any other type evaluate to false without calling the repository.
            if (toggle is not ObservableFeatureToggleBase settingsFeatureToggle)
            {
                return false;
            }

            // The factory is invoked and queried on every evaluation; nothing is cached here.
            var features = await _featureServiceFactory().GetServiceFeaturesInfo();
            if (features.AddinFeatures == null)
            {
                return true;
            }
            
            var serviceFeature = features.AddinFeatures.FirstOrDefault(f => f.Name == settingsFeatureToggle.FeatureName);
            // An unmatched name yields true, so features absent from the list stay on.
            return serviceFeature?.IsEnabled ?? true;
        }
    }
}
