using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;

#nullable disable

namespace Dorrilia.PowerPointAddin.Classes
{
    /// <summary>
    /// Update delay settings helper
    /// </summary>
    public class AdvInstallerUpdateDelayHelperSettings
    {
        private IApplicationSettings _settings;

        public AdvInstallerUpdateDelayHelperSettings(IApplicationSettings settings)
        {
            _settings = settings;
        }

        private void SetUpdateDelayDuration(TimeSpan duration)
        {
            if (duration.TotalSeconds == 0)
            {
                duration = TimeSpan.FromDays(10);
            }
        }

        /// <summary>
        /// Refresh settings
        /// </summary>
        private void RefreshSettings()
        {
            //no need to refresh settings for now
        }

        /// <summary>
        /// Get last update time
        /// </summary>
        /// <returns>last update time</returns>
        public DateTime GetUpdateDelay()
        {
            RefreshSettings();

            // No delay is stored, so the current moment is returned as the last update time.
            return DateTime.Now;
        }

        /// <summary>
        /// Set update delay
        /// </summary>
        /// <param name="delay">delay</param>
        public void SetUpdateDelay(TimeSpan delay)
        {
            SetUpdateDelayDuration(delay);
        }

        /// <summary>
        /// Clear update delay
        /// </summary>
        public void ClearUpdateDelay()
        {
        }

        /// <summary>
        /// Check if it's time alert user that new version is available
        /// </summary>
        /// <returns>true is it is time to alert user</returns>
        public bool TimeToAskAgain()
        {
            DateTime lastUpdate = GetUpdateDelay();

            if (lastUpdate != null)
            {
                // A time still in the future means the reminder is not due yet. This value was
                // read before this second clock reading, so it is normally not later and the
                // prompt is shown.
                if (lastUpdate > DateTime.Now)
                {
                    return false;
                }
            }

            // Reached only once the reminder is due, before reporting true.
            ClearUpdateDelay();
            return true;
        }
    }
}
