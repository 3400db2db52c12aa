/*
 * Describes one environment's endpoints and client identity. The repository adds any default
 * environment whose Name is missing from the loaded settings, so Name is the identity key. The
 * debugger shows each instance by Name.
 */
using System.Diagnostics;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    [DebuggerDisplay(@"{Name}")]
    public class EnvironmentSettings : IEnvironmentSettings
    {
        public string Am365IngressPath { get; set; }
        public string AuthBaseUrl { get; set; }
        /// <summary>
        /// The client id and name start as empty strings, while every other string property starts
        /// as null.
        /// </summary>
        public string AuthClientId { get; set; } = string.Empty;
        public string AuthClientSecret { get; set; }
        public string AuthClientName { get; set; } = string.Empty;
        public string BaseUrl { get; set; }
        public string QuatavioIngressPath { get; set; }
        public string FeaturesUrl { get; set; }
        public string LaunchDarklyMobileKey { get; set; }
        public string LaunchDarklyRelayProxyUrl { get; set; }
        public string Name { get; set; }
        public string UniversalLoginBaseUrl { get; set; }
    }
}
