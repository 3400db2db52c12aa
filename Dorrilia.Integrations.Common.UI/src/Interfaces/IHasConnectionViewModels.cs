using System;
using Dorrilia.Integrations.Common.UI.ViewModels;
using DynamicData;
using DynamicData.Binding;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// Exposes view models for connections, kept in a cache keyed by connection id and shown
    /// through a bound collection.
    /// </summary>
    public interface IHasConnectionViewModels
    {
        /// <remarks>
        /// Stores the connections that have been retrieved. This cache is keyed by the connection
        /// ID
        /// </remarks>
        SourceCache<
            ConnectionViewModel,
            Guid
        > ConnectionsSourceCache { get; }

        /// <remarks>
        /// Connection information shown to the user.
        /// </remarks>
        IObservableCollection<ConnectionViewModel> Connections { get; }
    }
}
