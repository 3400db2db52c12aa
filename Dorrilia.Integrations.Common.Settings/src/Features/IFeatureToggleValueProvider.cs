/*
 * Synchronous contract that evaluates a feature toggle and returns its value.
 */
namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IFeatureToggleValueProvider<T>
    {
        T EvaluateToggleValue(IFeatureToggle<T> toggle);
    }
}
