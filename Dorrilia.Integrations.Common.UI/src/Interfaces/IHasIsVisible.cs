namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// Exposes whether an item should be shown.
    /// </summary>
    public interface IHasIsVisible
    {
        /// <summary>
        /// If true, the asset in question should be visible
        /// </summary>
        bool IsVisible { get; }
    }
}
