/*
 * An empty settings model that implements IDeveloperSettings and adds no members of its own.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class DeveloperSettings : IDeveloperSettings
    {
    }
}
