using FeatureToggle.Core;

namespace Dorrilia.Office.Addin.Classes.Settings.Features.BaseClasses
{
    /// <summary>
    /// A toggle whose value is the settings feature of the same name, read through its provider.
    /// </summary>
    public abstract class FeatureToggleBase : IFeatureToggle
    {
        protected FeatureToggleBase(IBooleanToggleValueProvider toggleValueProvider)
        {
            ToggleValueProvider = toggleValueProvider;
        }

        public IBooleanToggleValueProvider ToggleValueProvider { get; }

        public abstract string FeatureName { get; }

        public bool FeatureEnabled => ToggleValueProvider.EvaluateBooleanToggleValue(this);
    }
}
