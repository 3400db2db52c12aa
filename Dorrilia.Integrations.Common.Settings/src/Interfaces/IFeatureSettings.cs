/*
 * A named feature flag whose enabled state can be changed after creation.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IFeatureSettings
    {
        string Name { get; }
        bool IsEnabled { get; set; }
    }
}
