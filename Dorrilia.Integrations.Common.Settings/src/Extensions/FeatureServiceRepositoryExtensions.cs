/*
 * Loads the add-in version support table from a JSON-valued feature flag with a fixed name,
 * deserialized as ApplicationVersionSupport.
 */
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Features;
using System.Threading.Tasks;
using System.Threading;

namespace Dorrilia.Integrations.Common.Settings.Extensions
{
    public static class FeatureServiceRepositoryExtensions
    {
        private const string AddInVersionFeatureFlagName = "excelversionsupport.officeaddin.flag";

        public static async Task<ApplicationVersionSupport> GetServiceAddinVersionInfo(
            this IFeatureServiceRepository featureServiceRepository, CancellationToken cancellationToken = default)
        {
            var settingsData = await featureServiceRepository.GetJsonFeatureValueAsync<ApplicationVersionSupport>(AddInVersionFeatureFlagName, cancellationToken);
            // A failed lookup or a null value falls back to a newly constructed
            // ApplicationVersionSupport, so callers always get a non-null object rather than an
            // error result.
            if (!settingsData.Success || settingsData.Value == null)
            {
                return new ApplicationVersionSupport();
            }

            return settingsData.Value;
        }
    }
}
