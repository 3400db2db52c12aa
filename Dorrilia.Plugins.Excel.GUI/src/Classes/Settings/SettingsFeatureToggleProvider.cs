/*
 * Answers feature toggle queries from the Features list in application settings, matching each
 * toggle by its FeatureName.
 */
using System;
using System.Linq;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Settings;
using FeatureToggle.Core;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    public class SettingsFeatureToggleProvider : IBooleanToggleValueProvider
    {
        private readonly ApplicationSettings _settings;

        public SettingsFeatureToggleProvider(ApplicationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public bool EvaluateBooleanToggleValue(IFeatureToggle toggle)
        {
            // Toggles not derived from FeatureToggleBase have no FeatureName to match, so they
            // always count as disabled.
            if (!(toggle is FeatureToggleBase settingsFeatureToggle))
            {
                return false;
            }
            // The first entry whose Name equals FeatureName, compared case-sensitively, wins if
            // names repeat. A missing entry gives false.
            return _settings.Features.FirstOrDefault(f => f.Name == settingsFeatureToggle.FeatureName)?.IsEnabled ?? false;
        }
    }
}
