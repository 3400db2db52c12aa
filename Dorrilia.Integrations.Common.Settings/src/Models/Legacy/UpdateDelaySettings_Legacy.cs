/*
 * Older-format update delay: a start DateTime plus a TimeSpan length, with no checks on either
 * value.
 */
using System;
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    [System.Obsolete("Do not use apart from in serializer")]
    public class UpdateDelaySettings_Legacy : IUpdateDelaySettings
    {
        public DateTime UpdateDelayDate { get; set; }

        public TimeSpan UpdateDelayDuration { get; set; }
    }
}
