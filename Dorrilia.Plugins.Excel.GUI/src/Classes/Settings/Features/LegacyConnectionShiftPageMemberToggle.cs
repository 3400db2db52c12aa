/*
 * A single settings-backed toggle named "LegacyConnectionShiftPageMember" that passes false to
 * FeatureToggleBase, where the feature-service toggles pass true.
 */
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features
{
    public class LegacyConnectionShiftPageMemberToggle : FeatureToggleBase
    {
        public LegacyConnectionShiftPageMemberToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, false)
        {
        }
        public override string FeatureName => "LegacyConnectionShiftPageMember";
    }
}
