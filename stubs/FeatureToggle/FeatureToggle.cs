// Stand-in for the FeatureToggle package (FeatureToggle.Core), which is not served: only the members the code uses.
namespace FeatureToggle.Core
{
    public interface IFeatureToggle
    {
        bool FeatureEnabled { get; }
    }

    public interface IBooleanToggleValueProvider
    {
        bool EvaluateBooleanToggleValue(IFeatureToggle toggle);
    }
}
