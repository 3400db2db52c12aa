/*
 * Base for feature toggles whose state is looked up again on every FeatureEnabled read. It asks
 * the supplied toggle value provider, which matches on the subclass's FeatureName.
 */
using System;
using FeatureToggle.Core;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features.BaseClasses
{
    public abstract class FeatureToggleBase : IFeatureToggle
    {
        public abstract string FeatureName { get; }

        protected FeatureToggleBase(IBooleanToggleValueProvider toggleValueProvider)
        {
            // A null provider fails here, at construction, rather than on the first FeatureEnabled
            // read.
            ToggleValueProvider = toggleValueProvider ?? throw new ArgumentNullException(nameof(toggleValueProvider));
        }

        protected IBooleanToggleValueProvider ToggleValueProvider { get; set; }

        public bool FeatureEnabled => ToggleValueProvider.EvaluateBooleanToggleValue(this);

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
