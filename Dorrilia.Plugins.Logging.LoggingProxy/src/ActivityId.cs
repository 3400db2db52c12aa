/*
 * Turns an action, optional extra text and the trace correlation ID into one string for use as a
 * log context value.
 */
using System;
using System.Diagnostics;


namespace Dorrilia.Plugins.Logging.LoggingProxy
{
    using System.Diagnostics.CodeAnalysis;

    using Dorrilia.Plugins.Logging.ProcessMetrics;

    [ExcludeFromCodeCoverage]
    internal class ActivityId
    {
        private UserActions _action;

        private string _extraConfiguration;

        public ActivityId(UserActions action, string extraConfiguration = "")
        {
            this._action = action;

            this._extraConfiguration = extraConfiguration;
        }

        public override string ToString()
        {
            // The correlation ID is created on the first call that finds it empty, then reused
            // while it stays set. For example, action A with extra text "x" renders as "Ax-"
            // followed by 32 upper-case hex digits.
            if (Trace.CorrelationManager.ActivityId == Guid.Empty)
            {
                Trace.CorrelationManager.ActivityId = Guid.NewGuid();
            }

            return string.Format("{0}{1}-{2}", this._action.ToString(), this._extraConfiguration, Trace.CorrelationManager.ActivityId.ToString("N").ToUpperInvariant());
        }
    }
}
