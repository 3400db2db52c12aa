/*
 * Evaluates a typed feature toggle by asking the feature service repository for the value stored
 * under the toggle's feature name.
 */
using System;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Settings.Features;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    internal class FeatureServiceToggleValueProvider<T> : IFeatureServiceToggleValueProvider<T>
    {
        protected readonly Func<IFeatureServiceRepository> FeatureServiceFactory;

        public FeatureServiceToggleValueProvider(Func<IFeatureServiceRepository> featureServiceFactory)
        {
            FeatureServiceFactory = featureServiceFactory ?? throw new ArgumentNullException(nameof(featureServiceFactory));
        }

        public async Task<ResultWrapper<T>> EvaluateToggleValueAsync(IFeatureToggle<T> toggle)
        {
            // The factory is called for a new repository on every evaluation, and the call passes
            // no cancellation token.
            return await FeatureServiceFactory().GetFeatureValueAsync<T>(toggle.FeatureName);
        }
    }
}
