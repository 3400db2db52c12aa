/*
 * Older-format feature entry pairing a flag name with an on/off state, exposed through
 * IFeatureSettings like Feature.
 */
using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    [System.Obsolete("Do not use apart from in serializer")]
    public class FeatureSettings_Legacy : IFeatureSettings
    {
        public string Name { get; set; }

        public bool IsEnabled { get; set; }
    }
}
