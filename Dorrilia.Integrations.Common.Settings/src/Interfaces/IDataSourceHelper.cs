/*
 * Adjusts an SSO auth server address by appending a parameter when required.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IDataSourceHelper
    {
        string AppendParamToSsoIfNeeded(string authSsoServer);
    }
}
