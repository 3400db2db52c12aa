/*
 * Binds an IDimensionRepository to one DorriliaConnection so that callers omit the workspace,
 * model and module IDs. Every method forwards those three IDs from the connection. None of them
 * sends view or page selection, even when the connection is not a QueryConnection.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    [ExcludeFromCodeCoverage]
    public class BoundDimensionRepository
    {
        private IDimensionRepository dimensionRepo;
        private DorriliaConnection connection;

        public BoundDimensionRepository(IDimensionRepository dimensionRepo, DorriliaConnection connection)
        {
            this.dimensionRepo = dimensionRepo;
            this.connection = connection;
        }

		/// <summary>
		/// This resolves to the Extensions helper, which reads the module's full dimension stream
		/// and completes with the first dimension whose ID matches. It completes with null when no
		/// dimension matches.
		/// </summary>
		public async Task<Dimension> GetDimensionById(long dimensionId, CancellationToken cancellationToken = default)
		{ 
			return await dimensionRepo.GetDimensionById(connection.WorkspaceID, connection.ModelID, connection.ModuleID,dimensionId, cancellationToken);
		}

		/// <summary>
		/// A token passed positionally can only match this overload, because the paged overload
		/// takes skip first.
		/// </summary>
		public IObservable<Dimension> Read(CancellationToken cancellationToken)
		{ 
            return dimensionRepo.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, cancellationToken);
		}

        /// <summary>
        /// skip defaults to 0, and a null take leaves the count to the wrapped repository.
        /// </summary>
        public IObservable<Dimension> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionRepo.Read(connection.WorkspaceID, connection.ModelID, connection.ModuleID, skip, take, cancellationToken);
        }

        /// <summary>
        /// Unlike the member and line item wrappers, this has no view branch. pageSize defaults to
        /// 25,000.
        /// </summary>
        public IObservable<Dimension> ReadParallel(uint take, uint pageSize = 25_000, CancellationToken cancellationToken = default(CancellationToken))
        {
            return dimensionRepo.ReadParallel(connection.WorkspaceID, connection.ModelID, connection.ModuleID, take, pageSize, cancellationToken);
        }
    }
}
