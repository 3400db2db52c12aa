using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Features.BaseClasses;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;
using System.Linq;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    /// <inheritdoc cref="IFeatureToggleValueProvider{T}"/>
    /// <summary>
    ///     Provides a method for getting feature toggle values based on the application
    ///     settings.
    /// </summary>
    internal class SettingsFeatureToggleValueProvider : ISettingsFeatureToggleValueProvider
    {
        private readonly IApplicationSettings _settings;

        /// <inheritdoc/>
        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsFeatureToggleValueProvider" /> class.
        /// </summary>
        /// <param name="settings">
        ///     The settings.
        /// </param>
        public SettingsFeatureToggleValueProvider(IApplicationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <inheritdoc />
        public bool EvaluateToggleValue(IFeatureToggle<bool> toggle, bool defaultValue)
        {
            // Toggles that do not derive from FeatureToggleBase can't be looked up by name, so
            // they get the default.
            var settingsFeatureToggle = toggle as FeatureToggleBase;

            if (settingsFeatureToggle == null)
                return defaultValue;

            // The first setting with the same name wins; names are compared case-sensitively.
            var features = _settings.Features.FirstOrDefault(f => f.Name == settingsFeatureToggle.FeatureName);

            // A missing feature gives the default value, not false.
            return features?.IsEnabled ?? defaultValue;
        }

        /// <inheritdoc />
        public bool EvaluateToggleValue(IFeatureToggle<bool> toggle)
        {
            return EvaluateToggleValue(toggle, false);
        }
    }
}
