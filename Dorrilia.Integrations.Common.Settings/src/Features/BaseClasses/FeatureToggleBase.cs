/*
 * Base for boolean feature toggles. Subclasses supply the name, and each read asks the toggle
 * value provider for the value, passing the toggle itself and its default.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;

namespace Dorrilia.Integrations.Common.Settings.Features.BaseClasses
{
    public abstract class FeatureToggleBase : IFeatureToggle<bool>
    {
        private readonly bool _defaultValue;
        protected FeatureToggleBase(ISettingsFeatureToggleValueProvider toggleValueProvider, bool defaultValue = false)
        {
            _defaultValue = defaultValue;

            // A null provider fails here at construction, rather than on the first FeatureValue
            // read.
            ToggleValueProvider = toggleValueProvider ?? throw new ArgumentNullException(nameof(toggleValueProvider));
        }

        public abstract string FeatureName { get; }

        protected ISettingsFeatureToggleValueProvider ToggleValueProvider { get; set; }

        public virtual bool FeatureValue => ToggleValueProvider.EvaluateToggleValue(this, _defaultValue);

        public override string ToString() => GetType().Name;
    }
}
