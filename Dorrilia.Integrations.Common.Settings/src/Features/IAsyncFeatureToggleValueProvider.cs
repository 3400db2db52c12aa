/*
 * Contract for evaluating a feature toggle asynchronously, with the value wrapped in a
 * ResultWrapper.
 */
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IAsyncFeatureToggleValueProvider<T>
    {
        Task<ResultWrapper<T>> EvaluateToggleValueAsync(IFeatureToggle<T> toggle);
    }
}
