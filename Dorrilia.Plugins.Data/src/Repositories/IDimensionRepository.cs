/*
 * Streams the Dimension items of one module within a model and workspace. Paging comes from the
 * inherited three-argument IPaginatedReader.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Models;

    public interface IDimensionRepository :
        IPaginatedReader<
            Guid,
            Guid,
            long,
            Dimension
        >
    {
        /// <summary>
        /// Lets a token be passed as the fourth argument, where the paged overload expects skip.
        /// </summary>
        IObservable<Dimension> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Its signature matches the inherited paged Read, so it implements that member.
        /// </summary>
        IObservable<Dimension> Read(
            Guid workspaceID,
            Guid modelID,
            long moduleID,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }
}
