/*
 * Contract for fetching feature flag values by flag id, either as a boolean or as a JSON value of
 * a caller-chosen type. Results come wrapped in ResultWrapper, and each call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IFeatureServiceRepository
    {
        Task<ResultWrapper<T>> GetJsonFeatureValueAsync<T>(string featureFlagId,CancellationToken cancellationToken = default);
        Task<ResultWrapper<bool>> GetBooleanFeatureValueAsync(string featureFlagId,CancellationToken cancellationToken = default);
    }
}
