/*
 * Resolves a feature toggle's boolean value synchronously by looking up the toggle's feature name
 * in the application settings' feature list.
 */
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using FeatureToggle.Core;
using System;
using System.Linq;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    internal class SettingsFeatureToggleProvider : IBooleanToggleValueProvider
    {
        private readonly IApplicationSettings _settings;

        public SettingsFeatureToggleProvider(IApplicationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public bool EvaluateBooleanToggleValue(IFeatureToggle toggle)
        {
            // Toggles of any other type evaluate to false.
            if (toggle is not FeatureToggleBase settingsFeatureToggle)
            {
                return false;
            }
            
            var feature = _settings.Features.FirstOrDefault(f => f.Name == settingsFeatureToggle.FeatureName);
            // Unlike the service provider, a name absent from settings evaluates to false, so
            // features stay off unless explicitly enabled.
            return feature?.IsEnabled == true;
        }
    }
}
