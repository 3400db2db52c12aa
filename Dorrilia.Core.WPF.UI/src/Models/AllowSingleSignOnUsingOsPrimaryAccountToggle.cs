/*
 * Feature toggle named AllowSingleSignOnUsingOsPrimaryAccount whose value is read through the
 * injected settings toggle value provider, with true passed to the base.
 */
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Core.WPF.UI.Models;

public class AllowSingleSignOnUsingOsPrimaryAccountToggle : FeatureToggleBase
{
    public AllowSingleSignOnUsingOsPrimaryAccountToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, true) { }

    public override string FeatureName => "AllowSingleSignOnUsingOsPrimaryAccount";
}
