/*
 * Looks up support details for one add-in version and lists add-in versions by support level.
 * Lists cover deprecated, end-of-life and supported versions, or all of them paired with their
 * level.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Classes;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationVersionSupport
    {
        IAddinVersion GetAddinVersionDetails(Version addinVersion);
        IList<AddinVersion> GetDeprecatedAddinVersions();
        IList<AddinVersion> GetEolAddinVersions();
        IList<AddinVersion> GetSupportedAddinVersions();
        IList<KeyValuePair<ApplicationVersionSupportLevel, Version>> GetAllAddinVersionsSupportLevels();
    }
}
