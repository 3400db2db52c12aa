/*
 * Declares eight toggles that read from a settings value provider through FeatureToggleBase, each
 * fixing a FeatureName string and passing a boolean to the base constructor. Only
 * FrontdoorSettingsToggle passes true and also implements IFeatureServiceToggle; the other seven
 * pass false and implement nothing more.
 */
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features
{    
    /// <summary>
    /// FrontdoorFeatureToggle covers the same area by reading "frontdoor.officeaddin.flag" through
    /// the feature service; this one reads "FrontDoor" through settings, so the two go through
    /// different providers under different names.
    /// </summary>
    public class FrontdoorSettingsToggle : FeatureToggleBase, IFeatureServiceToggle
    {
        public FrontdoorSettingsToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, true)
        {
        }
        public override string FeatureName => "FrontDoor";
    }
    
    public class RemoveAutoFilterOnRefreshFeatureToggle : FeatureToggleBase
    {
        public RemoveAutoFilterOnRefreshFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, false)
        {
        }
        public override string FeatureName => "RemoveAutoFilterOnRefresh";
    }
    
    /// <summary>
    /// EdgeLegacy and InternetExplorer match two members of the EmbeddedBrowser enum; EdgeChromium
    /// has no toggle among these classes.
    /// </summary>
    public class EdgeLegacyFeatureToggle : FeatureToggleBase
    {
        public EdgeLegacyFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, false)
        {
        }
        public override string FeatureName => "EdgeLegacy";
    }
    public class InternetExplorerFeatureToggle : FeatureToggleBase
    {
        public InternetExplorerFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(toggleValueProvider, false)
        {
        }
        public override string FeatureName => "InternetExplorer";
    }

    public class TenantLoggingFeatureToggle : FeatureToggleBase
    {
        public TenantLoggingFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(
            toggleValueProvider, false)
        {
        }
        public override string FeatureName => "TenantLogging";
        
    }
    
    public class DefaultProxyFeatureToggle : FeatureToggleBase
    {
        public DefaultProxyFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(
            toggleValueProvider, false)
        {
        }
        public override string FeatureName => "DefaultProxy";
    }

    public class MultiSheetFeatureToggle : FeatureToggleBase
    {
        public MultiSheetFeatureToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(
            toggleValueProvider, false)
        {
        }
        /// <summary>
        /// This is the only name with a hyphen; the string is returned as written, so renaming the
        /// class leaves it unchanged.
        /// </summary>
        public override string FeatureName => "Multi-Sheet";
        
    }

    public class ReplaceFormulaOnUpgradeToggle : FeatureToggleBase
    {
        public ReplaceFormulaOnUpgradeToggle(ISettingsFeatureToggleValueProvider toggleValueProvider) : base(
            toggleValueProvider, false)
        {
        }
        public override string FeatureName => "ReplaceFormulaOnUpgrade";
    }
}
