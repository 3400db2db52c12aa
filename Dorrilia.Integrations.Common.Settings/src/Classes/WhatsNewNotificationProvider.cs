using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    /// <summary>
    /// Exposes the HasWhatsNewNotification flag straight from the application settings.
    /// </summary>
    internal class WhatsNewNotificationProvider : IWhatsNewNotificationProvider
    {
        private readonly IApplicationSettings _settings;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WhatsNewNotificationProvider"></see> class.
        /// </summary>
        /// <param name="settings">
        ///     The settings.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     Thrown when one or more required arguments are null.
        /// </exception>
        public WhatsNewNotificationProvider(IApplicationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <inheritdoc cref="IWhatsNewNotificationProvider" />
        public bool HasWhatsNewNotification
        {
            // Reads through on every access, so changes to the settings are seen without creating
            // a new provider.
            get => _settings.HasWhatsNewNotification;
        }
    }
}
