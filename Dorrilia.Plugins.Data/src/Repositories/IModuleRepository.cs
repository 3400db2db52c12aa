/*
 * Streams the modules of a model, fetches one module by ID, or forces a refresh of a module's
 * metadata.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using Models;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IModuleRepository :
        IPaginatedReader<Guid, Guid, Module>
    {
        /// <summary>
        /// Lets a token be passed third, where the paged overload expects skip.
        /// </summary>
        IObservable<Module> Read(
            Guid workspaceID,
            Guid modelID,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// A call written Read(w, m, 5) with no token binds here, so 5 becomes skip rather than a
        /// module ID.
        /// </summary>
        IObservable<Module> Read(
            Guid workspaceID,
            Guid modelID,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Needs the token, which has no default, to fetch a single module.
        /// </summary>
        Task<Module> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Reports through a bool whether the forced refresh succeeded.
        /// </summary>
        Task<bool> ForceMetadataRefresh(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            CancellationToken cancellationToken
        );
    }
}
