/*
 * Factory for the current settings format, V1_1, in generic and plain form.
 */
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.Current
{
    internal interface ICurrentApplicationSettingsFactory : IApplicationSettingsFactory<ApplicationSettings_V1_1>, IApplicationSettingsFactory
    {
    }
}
