/*
 * Messages for the application version check. CheckApplicationVersionMessage carries no data,
 * while the deprecated and end-of-life messages carry an optional deprecation date and whether
 * updates can be performed. An end-of-life message derives from the deprecated one, so it is also
 * an ApplicationVersionDeprecatedMessage.
 */
using System;

namespace Dorrilia.Integrations.Common.Messages
{
    public class CheckApplicationVersionMessage
    {
    }

    public class ApplicationVersionDeprecatedMessage
    {
        public ApplicationVersionDeprecatedMessage(DateTime? deprecationDate, bool canPerformUpdates)
        {
            DeprecationDate = deprecationDate;
            CanPerformUpdates = canPerformUpdates;
        }

        public DateTime? DeprecationDate { get; }
        public bool CanPerformUpdates { get; }
    }

    public class ApplicationVersionEndOfLifeMessage : ApplicationVersionDeprecatedMessage
    {
        public ApplicationVersionEndOfLifeMessage(DateTime? deprecationDate, bool canPerformUpdates) : base(deprecationDate, canPerformUpdates)
        {
        }
    }
}
