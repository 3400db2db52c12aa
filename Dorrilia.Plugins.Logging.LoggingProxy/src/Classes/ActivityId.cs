/*
 * Builds a correlation label that log4net stores as a context property; the text is built each
 * time ToString is called, from the action, extra text and the trace activity id.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using log4net;
using log4net.Core;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.Logging.LoggingProxy.Classes
{
    [ExcludeFromCodeCoverage]
    internal class ActivityId
    {
        private readonly UserActions _action;

        private readonly string _extraConfiguration;

        public ActivityId(UserActions action, string extraConfiguration = "")
        {
            this._action = action;
            this._extraConfiguration = extraConfiguration;
        }

        public override string ToString()
        {
            // only create a new activity id if there is no current one
            if (Trace.CorrelationManager.ActivityId == Guid.Empty)
            {
                Trace.CorrelationManager.ActivityId = Guid.NewGuid();
            }

            // Yields the action text, extra text, a hyphen, then 32 uppercase hex digits.
            return $"{this._action}{this._extraConfiguration}-{Trace.CorrelationManager.ActivityId.ToString("N").ToUpperInvariant()}";
        }
    }
}
