/*
 * Supplies sample version-support data, both as JSON text and as an object.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface ISupportDetailsService
    {
        string GetSampleSupportJSON();
        IApplicationVersionSupport GetSampleSupportObj();
    }
}
