namespace Dorrilia.Integrations.Common.Settings.Features
{
    /// <summary>
    /// Evaluates toggles against the feature service.
    /// </summary>
    public interface IFeatureServiceToggleValueProvider<T> : IAsyncFeatureToggleValueProvider<T>
    {
    }

    /// <summary>
    /// Marks a toggle whose value comes from the feature service.
    /// </summary>
    public interface IFeatureServiceToggle
    {
    }
}
