/*
 * Declares three boolean feature toggles. Each reads its value through a feature-service value
 * provider and takes a reactive message queue; both are handed to
 * ObservableFeatureToggleBase<bool> with a third argument of true. The toggles differ only in the
 * fixed FeatureName key they return, each in a dotted lowercase form ending in
 * ".officeaddin.flag". A new toggle of this kind needs only a subclass with its own key.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features
{
    public class WorkbookBackupFeatureToggle : ObservableFeatureToggleBase<bool>, IFeatureServiceToggle
    {
        public WorkbookBackupFeatureToggle(IFeatureServiceToggleValueProvider<bool> toggleValueProvider, IReactiveMessageQueue messageQueue) : base(toggleValueProvider, messageQueue, true)
        {
        }

        public override string FeatureName => "workbookbackup.officeaddin.flag";
    }
    
    public class WriteBackFeatureToggle : ObservableFeatureToggleBase<bool>, IFeatureServiceToggle
    {
        public WriteBackFeatureToggle(IFeatureServiceToggleValueProvider<bool> toggleValueProvider, IReactiveMessageQueue messageQueue) : base(toggleValueProvider, messageQueue, true)
        {
        }
        public override string FeatureName => "writeback.officeaddin.flag";
    }
    
    public class FrontdoorFeatureToggle: ObservableFeatureToggleBase<bool>, IFeatureServiceToggle
    {
        public FrontdoorFeatureToggle(IFeatureServiceToggleValueProvider<bool> toggleValueProvider, IReactiveMessageQueue messageQueue) : base(toggleValueProvider, messageQueue, true)
        {
        }
        public override string FeatureName => "frontdoor.officeaddin.flag";
    }
}
