/*
 * Forwards each model read to the wrapped repository, with the workspace ID taken from the stored
 * connection.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Repositories;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business.Repository
{
    /// <summary>
    /// Works with <see cref="IModelRepository"/> to provide a model repository that is bound to an <see cref="DorriliaConnection"/>
    /// </summary>
#pragma warning disable CA1724 // Type name classes with namespace
    [ExcludeFromCodeCoverage]
    public class BoundModelRepository
#pragma warning restore CA1724 // Type name classes with namespace
    {
        /// <summary>
        /// Neither reference is null-checked. The connection's WorkspaceID is read on every call,
        /// not captured at construction.
        /// </summary>
        private IModelRepository modelRepository;
        private DorriliaConnection connection;

        public BoundModelRepository(IModelRepository modelRepository, DorriliaConnection connection)
        {
            this.modelRepository = modelRepository;
            this.connection = connection;
        }

        /// <summary>
        /// Reads the models of the connection's workspace.
        /// </summary>
        public IObservable<Model> Read(CancellationToken cancellationToken) => modelRepository.Read(connection.WorkspaceID, cancellationToken);

        /// <summary>
        /// Passes skip, take and the token straight through to the repository. A null take is
        /// forwarded unchanged.
        /// </summary>
        public IObservable<Model> Read(Guid workspaceID, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default)
        {
            return modelRepository.Read(connection.WorkspaceID, skip, take, cancellationToken);
        }
    }
}
