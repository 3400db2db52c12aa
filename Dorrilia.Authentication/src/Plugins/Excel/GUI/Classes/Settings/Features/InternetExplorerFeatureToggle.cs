/*
 * Feature toggle whose only own member is the name InternetExplorer. Reading its value is left to
 * FeatureToggleBase and the ISettingsFeatureToggleValueProvider passed in.
 */
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features
{
    public class InternetExplorerFeatureToggle : FeatureToggleBase
    {
        public InternetExplorerFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider)
            : base(toggleValueProvider)
        {
        }

        public override string FeatureName => "InternetExplorer";
    }
}
