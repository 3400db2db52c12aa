/*
 * Binds an ILineItemRepository to one DorriliaConnection and forwards three kinds of read:
 * unpaged, skip/take paged, and parallel. Every method branches the same way. A QueryConnection
 * supplies only the workspace, model and module IDs. Any other connection also supplies its ViewID
 * and the IDs from GetSelectedPageMembersIds, which are fetched again on each call.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Dorrilia.Plugins.Business.Repository
{
    [ExcludeFromCodeCoverage]
    public class BoundLineItemRepository
    {
        /// <summary>
        /// Both fields are set once in the constructor and never reassigned in this class.
        /// </summary>
        ILineItemRepository lineItemRepository;
        DorriliaConnection connection;

        public BoundLineItemRepository(ILineItemRepository lineItemRepository, DorriliaConnection connection)
        {
            this.lineItemRepository = lineItemRepository;
            this.connection = connection;
        }

        /// <summary>
        /// This is the unpaged read. It selects the view overload whenever the connection is not a
        /// QueryConnection.
        /// </summary>
        public IObservable<LineItem> Read(CancellationToken cancellationToken)
        {
            if (connection is QueryConnection)
            {
                return lineItemRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, cancellationToken);
            }

            return lineItemRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, connection.GetSelectedPageMembersIds(), cancellationToken);
        }

        /// <summary>
        /// skip defaults to 0, and a null take leaves the count to the wrapped repository. The same
        /// connection check picks the query or view overload, and both receive the same skip and
        /// take.
        /// </summary>
        public IObservable<LineItem> Read(uint skip = 0, uint? take = default, CancellationToken cancellationToken = default)
        {
            if (connection is QueryConnection)
            {
                return lineItemRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, skip, take, cancellationToken);
            }

            return lineItemRepository.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, connection.GetSelectedPageMembersIds(), skip, take, cancellationToken);
        }

        /// <summary>
        /// take has no default and must be given. pageSize defaults to 25,000. Both are passed
        /// unchanged to whichever overload the connection type selects.
        /// </summary>
        public IObservable<LineItem> ReadParallel(uint take, uint pageSize = 25_000, CancellationToken cancellationToken = default)
        { 
            if (connection is QueryConnection) 
            { 
                return lineItemRepository.ReadParallel(connection.WorkspaceID, connection.ModelID, connection.ModuleID, take, pageSize, cancellationToken);
            }

            return lineItemRepository.ReadParallel(connection.WorkspaceID, connection.ModelID, connection.ModuleID, connection.ViewID, connection.GetSelectedPageMembersIds(), take, pageSize, cancellationToken); 
        }
    } 
}
