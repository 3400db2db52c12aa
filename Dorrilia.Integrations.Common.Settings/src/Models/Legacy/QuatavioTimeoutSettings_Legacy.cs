/*
 * Older-format timeout pair, both in minutes as doubles, so fractional values such as 1.5 are
 * kept; exposed as IQuatavioTimeoutSettings.
 */
using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    [Serializable]
    [System.Obsolete("Do not use apart from in serializer")]
    public class QuatavioTimeoutSettings_Legacy : IQuatavioTimeoutSettings
    {
        public double QuatavioTimeoutMinutes { get; set; }

        public double RefreshWindowMinutes { get; set; }
    }
}
