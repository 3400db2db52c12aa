using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Factories.BaseClasses
{
    /// <summary>
    /// The base class for the shared viewmodel factory facade.
    /// </summary>
    public abstract class SharedViewModelFactoryFacadeBase : IViewModelFactoryFacade
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SharedViewModelFactoryFacadeBase"/>.
        /// </summary>
        /// <param name="remapConnectionsViewModelFactory"> REMAP connections ViewModel factory.</param>
        protected SharedViewModelFactoryFacadeBase(IRemapConnectionsViewModelFactory remapConnectionsViewModelFactory)
        {
            // The factory is stored exactly as passed, with no null check, and the get-only
            // property keeps it fixed for the facade's lifetime, so every screen using this facade
            // gets the same factory instance.
            RemapConnectionsViewModelFactory = remapConnectionsViewModelFactory;
        }

        /// <summary>
        /// Gets the REMAP connections ViewModel factory.
        /// </summary>
        public IRemapConnectionsViewModelFactory RemapConnectionsViewModelFactory { get; }
    }
}
