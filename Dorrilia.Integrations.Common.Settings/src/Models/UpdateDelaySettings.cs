/*
 * A plain holder pairing an update-delay date with a duration. Neither value is validated or
 * defaulted here.
 */
using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class UpdateDelaySettings : IUpdateDelaySettings
    {
        public DateTime UpdateDelayDate { get; set; }

        public TimeSpan UpdateDelayDuration { get; set; }
    }
}
