/*
 * Forwards module operations to the wrapped IModuleRepository. The workspace and model IDs, and
 * for the metadata refresh the module ID as well, are filled in from the stored connection on each
 * call.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Repository
{
    /// <summary>
    /// Works with <see cref="IModuleRepository"/> to provide a module repository that is bound to an <see cref="DorriliaConnection"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BoundModuleRepository
    {
        /// <summary>
        /// Neither reference is null-checked, and the connection's IDs are read when each method
        /// runs.
        /// </summary>
        private IModuleRepository moduleRepository;
        private DorriliaConnection connection;

        public BoundModuleRepository(IModuleRepository moduleRepository, DorriliaConnection connection)
        {
            this.moduleRepository = moduleRepository;
            this.connection = connection;
        }

        /// <summary>
        /// Only this call uses connection.ModuleID. The reads list or fetch modules within the
        /// connection's model.
        /// </summary>
        public Task<bool> ForceMetadataRefresh(CancellationToken cancellationToken) => moduleRepository.ForceMetadataRefresh(connection.WorkspaceID, connection.ModelID, connection.ModuleID, cancellationToken);
        public IObservable<Module> Read(CancellationToken cancellationToken) => moduleRepository.Read(connection.WorkspaceID, connection.ModelID, cancellationToken);
        /// <summary>
        /// skip and take page the module list, and a null take is passed unchanged.
        /// </summary>
        public IObservable<Module> Read(uint skip = 0, uint? take = default, CancellationToken cancellationToken = default) => moduleRepository.Read(connection.WorkspaceID, connection.ModelID, skip, take, cancellationToken);
        /// <summary>
        /// Fetches one module by the caller's moduleID within the connection's workspace and model.
        /// </summary>
        public Task<Module> Read(long moduleID, CancellationToken cancellationToken) => moduleRepository.Read(connection.WorkspaceID, connection.ModelID, moduleID, cancellationToken);
    }
}
