/*
 * A named feature toggle that exposes its current value of type T.
 */
namespace Dorrilia.Integrations.Common.Settings.Features
{
    public interface IFeatureToggle<T>
    {
        string FeatureName { get; }
        T FeatureValue { get; }
    }
}
