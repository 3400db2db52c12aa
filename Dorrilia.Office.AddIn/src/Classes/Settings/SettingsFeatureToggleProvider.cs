using System;
using System.Linq;
using Dorrilia.Office.Addin.Classes.Settings.Features.BaseClasses;
using FeatureToggle.Core;

namespace Dorrilia.Office.AddIn.Classes.Settings
{
    /// <summary>
    /// A toggle value provider that gets values from the addin's configuration settings
    /// </summary>
    public class SettingsFeatureToggleProvider : IBooleanToggleValueProvider
    {
        private readonly ApplicationSettings _settings;

        /// <summary>
        /// Initializes a new object of type <see cref="SettingsFeatureToggleProvider" />
        /// </summary>
        /// <param name="settings">The addin's configuration settings.</param>
        public SettingsFeatureToggleProvider(ApplicationSettings settings)
        {
            // The provider reads _settings.Features on every evaluation, so it must always hold a
            // settings object.
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Method returns the toggle value for the given IFeatureToggle reading the provided configuration object.
        /// </summary>
        /// <param name="toggle">The IFeatureToggle object</param>
        /// <returns>The toggle value for the provided toggle.</returns>
        public bool EvaluateBooleanToggleValue(IFeatureToggle toggle)
        {
            // Toggles that do not derive from FeatureToggleBase have no feature name to look up,
            // so they always evaluate as off.
            if (toggle is not FeatureToggleBase settingsFeatureToggle)
            {
                return false;
            }

            // Use the toggle name to match to the existing feature flags from settings
            var feature = _settings.Features.FirstOrDefault(f => f.Name == settingsFeatureToggle.FeatureName);

            // A feature missing from the settings counts as disabled, as does an unknown toggle
            // type.
            return feature?.IsEnabled ?? false;
        }
    }
}
