namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// The shared viewmodel factory facade interface.
    /// </summary>
    public interface IViewModelFactoryFacade
    {
        /// <summary>
        /// Gets the REMAP connections ViewModel factory.
        /// </summary>
        IRemapConnectionsViewModelFactory RemapConnectionsViewModelFactory { get; }
    }
}
