using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Settings about general availability of update feature.
    /// </summary>
    public interface IUpdateDelaySettings
    {
        /// <summary>
        /// Holds the start date of the delay together with how long it lasts.
        /// </summary>
        DateTime UpdateDelayDate { get; set; }
        TimeSpan UpdateDelayDuration { get; set; }
    }
}
