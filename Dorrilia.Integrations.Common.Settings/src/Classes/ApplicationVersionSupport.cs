/*
 * Holds the service's lists of deprecated, end-of-life and supported add-in versions and answers
 * two questions over them: a flattened list that tags every version with its support level, and a
 * lookup of one version's details. The lists start either empty or filled from a JSON reply. The
 * JSON constructor deserializes a second instance and assigns its three lists to this one, so both
 * constructors leave the same three properties set. Lookups match on major, minor and build only.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class ApplicationVersionSupport : IApplicationVersionSupport
    {
        public ApplicationVersionSupport()
        {
            // Empty lists let the getters and the flattening method run on a fresh instance.
            // Json.NET also uses this public parameterless constructor when deserializing, so a
            // list missing from the JSON stays empty.
            this.deprecated = new List<AddinVersion>();
            this.eolVersions = new List<AddinVersion>();
            this.supportedVersions = new List<AddinVersion>();
        }

        public ApplicationVersionSupport(string JSONFromService)
        {
            // Deserializing goes through the parameterless constructor, not this one, so there is
            // no recursion. The resulting list references are then assigned to this object.
            ApplicationVersionSupport result = JsonConvert.DeserializeObject<ApplicationVersionSupport>(JSONFromService);

            // A JSON text of null deserializes to a null object, and that case is turned into an
            // exception here.
            if (result == null)
            {
                throw new NullReferenceException();
            }

            deprecated = result.deprecated;
            eolVersions = result.eolVersions;
            supportedVersions = result.supportedVersions;
        }

        [JsonProperty("deprecated")]
        public IList<AddinVersion> deprecated { get; set; }

        [JsonProperty("eolVersions")]
        public IList<AddinVersion> eolVersions { get; set; }

        [JsonProperty("supportedVersions")]
        public IList<AddinVersion> supportedVersions { get; set; }

        /// <summary>
        /// Gets a list of the deprecated addin versions.
        /// </summary>
        /// <returns></returns>
        public IList<AddinVersion> GetDeprecatedAddinVersions() => deprecated;

        /// <summary>
        /// Gets a list of the Eol addin versions.
        /// </summary>
        /// <returns></returns>
        public IList<AddinVersion> GetEolAddinVersions() => eolVersions;

        /// <summary>
        /// Gets a list of the supported addin versions.
        /// </summary>
        /// <returns></returns>
        public IList<AddinVersion> GetSupportedAddinVersions() => supportedVersions;

        /// <summary>
        /// Gets the supported level for all the addin versions.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<ApplicationVersionSupportLevel, Version>> GetAllAddinVersionsSupportLevels()
        {
            // Pairs are added in list order: all deprecated, then end-of-life, then supported. A
            // version that appears in two lists therefore shows up once for each list.
            IList<KeyValuePair<ApplicationVersionSupportLevel, Version>> allVersions = new List<KeyValuePair<ApplicationVersionSupportLevel, Version>>();

            try
            {
                this.deprecated.ToList().ForEach(
                    (AddinVersion a) => allVersions
                    .Add(new KeyValuePair<ApplicationVersionSupportLevel, Version>(
                        ApplicationVersionSupportLevel.Deprecated,
                        a.GetVersion())));

                this.eolVersions.ToList().ForEach(
                    (AddinVersion a) => allVersions
                    .Add(new KeyValuePair<ApplicationVersionSupportLevel, Version>(
                        ApplicationVersionSupportLevel.EndOfLife,
                        a.GetVersion())));

                this.supportedVersions.ToList().ForEach(
                    (AddinVersion a) => allVersions
                    .Add(new KeyValuePair<ApplicationVersionSupportLevel, Version>(
                        ApplicationVersionSupportLevel.Supported,
                        a.GetVersion())));
            }
            catch (Exception ex)
            {
                // Any exception, such as a null list or an exception from GetVersion, ends the
                // adding, and the method returns the pairs gathered so far. With two deprecated
                // entries and a null eolVersions list, the result holds just those two Deprecated
                // pairs.
                var message = ex.Message;
            }

            return allVersions;
        }

        /// <summary>
        /// Gets the version details for a specific addin version.
        /// Returns null if the addin version cannot be found.
        /// </summary>
        /// <param name="addinVersion"></param>
        /// <returns></returns>
        public IAddinVersion GetAddinVersionDetails(Version addinVersion)
        {
            // Lists are searched supported first, then end-of-life, then deprecated, which is not
            // the order used by the flattening method. A version present in several lists is
            // therefore returned from the supported list, and a miss in all three returns null.
            if (supportedVersions.FirstOrDefault(x => VersionCheck(x.version, addinVersion)) != null)
            {
                return supportedVersions.FirstOrDefault(x => VersionCheck(x.version, addinVersion));
            }
            else if (eolVersions.FirstOrDefault(x => VersionCheck(x.version, addinVersion)) != null)
            {
                return eolVersions.FirstOrDefault(x => VersionCheck(x.version, addinVersion));
            }
            else if (deprecated.FirstOrDefault(x => VersionCheck(x.version, addinVersion)) != null)
            {
                return deprecated.FirstOrDefault(x => VersionCheck(x.version, addinVersion));
            }
            else
                return null;
        }

        /// <summary>
        /// Checks that the passed in versions have the same major, minor and build numbers.
        /// </summary>
        /// <param name="version"></param>
        /// <param name="addinVersion"></param>
        /// <returns></returns>
        private bool VersionCheck(Version version, Version addinVersion)
        {
            return version.Major == addinVersion.Major
                && version.Minor == addinVersion.Minor
                && version.Build == addinVersion.Build;
        }
    }
}
