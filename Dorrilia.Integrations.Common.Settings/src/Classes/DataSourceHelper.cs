/*
 * Makes sure an SSO server value ends with the auth service query parameter, after trimming
 * whitespace.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    public class DataSourceHelper : IDataSourceHelper
    {
        public virtual string AppendParamToSsoIfNeeded(string authSsoServer)
        {
            if (string.IsNullOrEmpty(authSsoServer))
                return string.Empty;

            string authSsoServerTrimmed = authSsoServer.Trim();
            // The check runs on the trimmed text, so abc?svcId=auth with a trailing space comes
            // back trimmed but otherwise unchanged.
            if (!authSsoServerTrimmed.EndsWith("?svcId=auth"))
                return authSsoServerTrimmed + "?svcId=auth";
            else
                return authSsoServerTrimmed;
        }
    }
}
