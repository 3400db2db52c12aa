using Dorrilia.Integrations.Common.Settings.Features;
using System;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    /// <inheritdoc cref="IFeatureServiceToggleValueProvider{T}" />
    internal class BooleanFeatureServiceToggleValueProvider : IFeatureServiceToggleValueProvider<bool>
    {
        /// <inheritdoc />
        /// <summary>
        ///     Initializes a new instance of the <see cref="BooleanFeatureServiceToggleValueProvider" /> class.
        /// </summary>
        /// <param name="featureServiceFactory">
        ///     The feature service factory.
        /// </param>
        public BooleanFeatureServiceToggleValueProvider(
            Func<IFeatureServiceRepository> featureServiceFactory)
        {
            // The factory is stored rather than invoked, so a repository is created on each
            // evaluation.
            this.FeatureServiceFactory = featureServiceFactory ?? throw new ArgumentNullException(nameof(featureServiceFactory));
        }

        /// <summary>
        ///     The feature service factory.
        /// </summary>
        protected readonly Func<IFeatureServiceRepository> FeatureServiceFactory;
        /// <summary>
        /// Each call asks a fresh repository from the factory for the toggle's value by feature
        /// name; errors come back inside the ResultWrapper.
        /// </summary>
        public async Task<ResultWrapper<bool>> EvaluateToggleValueAsync(IFeatureToggle<bool> toggle)
        {
            return await FeatureServiceFactory().GetBooleanFeatureValueAsync(toggle.FeatureName);
        }
    }
}
