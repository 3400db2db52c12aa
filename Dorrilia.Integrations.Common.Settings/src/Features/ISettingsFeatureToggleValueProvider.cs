/*
 * Boolean toggle provider with an extra overload that takes a caller-supplied default value.
 */
namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface ISettingsFeatureToggleValueProvider : IFeatureToggleValueProvider<bool>
    {
        bool EvaluateToggleValue(IFeatureToggle<bool> toggle, bool defaultValue);
    }
}
