using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Reads and writes the settings file of the current format.
    /// </summary>
    internal interface ICurrentApplicationSettingsSerializerProxy : ISerializerProxy<IApplicationSettings>, IDeserializerProxy<IApplicationSettings>
    {
    }
}
