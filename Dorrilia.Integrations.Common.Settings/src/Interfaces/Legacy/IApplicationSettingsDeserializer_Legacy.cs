using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.Legacy
{
    /// <summary>
    /// Reads the Excel add-in's legacy XML settings file.
    /// </summary>
    internal interface IApplicationSettingsDeserializer_Legacy : IDeserializerProxy<ApplicationSettings_Legacy>
    {
    }

    /// <summary>
    /// Reads the PowerPoint add-in's legacy XML settings file.
    /// </summary>
    internal interface IPptxApplicationSettingsDeserializer_Legacy : IDeserializerProxy<ApplicationSettings_Legacy>
    {
    }
}
