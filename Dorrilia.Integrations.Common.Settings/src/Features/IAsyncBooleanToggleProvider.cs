/*
 * Defines an asynchronous contract for evaluating a toggle's boolean value.
 */
using FeatureToggle.Core;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IAsyncBooleanToggleProvider
    {
        Task<bool> EvaluateBooleanToggleValueAsync(IFeatureToggle toggle);
    }
}
