/*
 * Answers support-level questions about an add-in version using a version table fetched from the
 * feature service. Each query calls the repository factory and fetches the table again, so nothing
 * is cached between calls and every result reflects the service at that moment. The Is methods
 * scan the table's list of level and version pairs. The message and expiration lookups ask the
 * table for a single version's details.
 */
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class ApplicationVersionChecker : IApplicationVersionChecker
    {
        private readonly Func<IFeatureServiceRepository> _featureRepoFactory;

        /// <summary>
        /// The factory is invoked on every query, so it may hand back a new repository each time.
        /// </summary>
        public ApplicationVersionChecker(Func<IFeatureServiceRepository> featureServiceRepositoryFactory)
        {
            _featureRepoFactory = featureServiceRepositoryFactory;
        }


        private async Task<IAddinVersion> GetVersionDetails(Version version)
        {
            var versionInfo = await _featureRepoFactory().GetServiceAddinVersionInfo();
            return versionInfo.GetAddinVersionDetails(version);
        }

        private async Task<IList<KeyValuePair<ApplicationVersionSupportLevel, Version>>> GetVersionsStatus()
        {
            var versionInfo = await _featureRepoFactory().GetServiceAddinVersionInfo();
            return versionInfo.GetAllAddinVersionsSupportLevels();
        }

        public async Task<bool> IsVersionValid(Version version)
        {
            var configuredVersions = await GetVersionsStatus();
            var currentVersion = configuredVersions.FirstOrDefault(x => x.Key != ApplicationVersionSupportLevel.Deprecated && x.Value.Major == version.Major && x.Value.Minor == version.Minor && x.Value.Build == version.Build);
            if (currentVersion.Value != null) return true;
            return false;
        }

        public async Task<bool> IsVersionDeprecated(Version version)
        {
            var configuredVersions = await GetVersionsStatus();
            // Uses the same major, minor and build matching as IsVersionValid, limited to
            // Deprecated entries. IsVersionEol and IsVersionSupported below differ only in the
            // level they require.
            var currentVersion = configuredVersions.FirstOrDefault(x => x.Key == ApplicationVersionSupportLevel.Deprecated && x.Value.Major == version.Major && x.Value.Minor == version.Minor && x.Value.Build == version.Build);
            if (currentVersion.Value != null) return true;
            return false;
        }

        public async Task<bool> IsVersionEol(Version version)
        {
            var configuredVersions = await GetVersionsStatus();
            var currentVersion = configuredVersions.FirstOrDefault(x => x.Key == ApplicationVersionSupportLevel.EndOfLife && x.Value.Major == version.Major && x.Value.Minor == version.Minor && x.Value.Build == version.Build);
            if (currentVersion.Value != null) return true;
            return false;
        }

        public async Task<bool> IsVersionSupported(Version version)
        {
            var configuredVersions = await GetVersionsStatus();
            var currentVersion = configuredVersions.FirstOrDefault(x => x.Key == ApplicationVersionSupportLevel.Supported && x.Value.Major == version.Major && x.Value.Minor == version.Minor && x.Value.Build == version.Build);
            if (currentVersion.Value != null) return true;
            return false;
        }

        public async Task<string> GetVersionMessage(Version version)
        {
            // Both detail lookups leave version matching to the table's GetAddinVersionDetails and
            // fetch the table once per call.
            var addInVersionDetails = await GetVersionDetails(version);
            return addInVersionDetails.GetMessage();
        }

        public async Task<DateTime?> GetVersionExpiration(Version version)
        {
            var addInVersionDetails = await GetVersionDetails(version);
            return addInVersionDetails.GetExpirationDate();
        }
    }
}
