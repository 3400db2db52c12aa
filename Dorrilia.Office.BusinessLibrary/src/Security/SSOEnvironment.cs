using Dorrilia.Office.BusinessLibrary.Properties;
using System;
using System.Collections.Generic;

namespace Dorrilia.Office.BusinessLibrary.Security
{
    /// <summary>
    /// Class for settings API and SSO for environments.
    /// </summary>
    public class SSOEnvironment
    {
        /// <summary>
        /// Gets the name of the environment.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the API address.
        /// </summary>
        /// <value>The API address.</value>
        public string APIAddress { get; private set; }

        /// <summary>
        /// Gets the SSO address pattern.
        /// </summary>
        /// <value>The SSO address pattern.</value>
        public string SSOAddressPattern { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SSOEnvironment" /> class.
        /// </summary>
        /// <param name="name">Name of the environment.</param>
        /// <param name="ApiAddress">The API address.</param>
        /// <param name="SsoAddressPattern">SSO address pattern.</param>
        public SSOEnvironment(string name, string ApiAddress, string SsoAddressPattern)
        {
            Name = name;
            APIAddress = ApiAddress;
            SSOAddressPattern = SsoAddressPattern;
        }

        /// <summary>
        /// Returns  True  if match to API
        /// </summary>
        /// <param name="address">The address to match</param>
        /// <returns>Return <see cref="bool"/> True  if match to API</returns>
        public bool Match(string address)
        {
            // Matching is a plain substring test against the pattern, and a null address never
            // matches.
            if ((address != null) && address.Contains(SSOAddressPattern))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Obtain API Address from user address
    /// </summary>
    internal class SSOAddressProperties
    {
        /// <summary>
        /// Gets or sets the environments.
        /// </summary>
        /// <value>The environments.</value>
        public SSOEnvironment[] environments { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SSOAddressProperties" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public SSOAddressProperties(string source = null)
        {
            // With no source given, the map embedded in the resources is parsed.
            source = source ?? Resources.SSOAddressMap;

            var items = new List<SSOEnvironment>();

            // Each non-comment, non-blank line must hold at least three space-separated fields
            // (name, API address, SSO pattern); a shorter line makes the indexing below throw.
            foreach (var item in source.Split('\n'))
            {
                if (string.IsNullOrWhiteSpace(item)) continue;
                // The "#" test is done before trimming, so a comment line with leading spaces is
                // parsed as data.
                if (item.StartsWith("#")) continue;
                var kvp = item.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var name = kvp[0];
                var api = kvp[1];
                var sso = kvp[2];
                items.Add(new SSOEnvironment(name, api, sso));
            }

            this.environments = items.ToArray();
        }

        /// <summary>
        /// Obtain the URL for API
        /// </summary>
        /// <param name="address">The addres to check against</param>
        /// <returns>Return <see cref="string"/> URL for API</returns>
        public string GetApiAddress(string address)
        {
            // First match in file order wins, so more specific patterns must appear before broader
            // ones that would also contain them; no match returns null.
            foreach (var e in this.environments)
            {
                if (e.Match(address))
                {
                    return e.APIAddress;
                }
            }

            return null;
        }
    }
}
