/*
 * Declares a toggle named LaunchDarklyRelayProxyToggle whose value comes from the settings toggle
 * provider; false is passed to FeatureToggleBase.
 */
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Integrations.Common.Settings.Features
{
    public class LaunchDarklyRelayProxyToggle: FeatureToggleBase
    {
        public LaunchDarklyRelayProxyToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, false)
        {
        }

        public override string FeatureName => "LaunchDarklyRelayProxyToggle";
    }
}
