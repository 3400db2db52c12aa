/*
 * Holds one add-in version entry read from JSON: a version, a message and an optional expiry. Each
 * IAddinVersion getter returns its stored property unchanged.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Newtonsoft.Json;
using System;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class AddinVersion : IAddinVersion
    {
        public AddinVersion()
        {

        }

        [JsonProperty("version")]
        public Version version { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        /// <summary>
        /// Stays null when the JSON omits the expiry or sets it to null.
        /// </summary>
        [JsonProperty("expires")]
        public DateTime? expires { get; set; }

        public Version GetVersion()
        {
            return version;
        }

        public DateTime? GetExpirationDate()
        {
            return expires;
        }

        public string GetMessage()
        {
            return message;
        }
    }
}
