/*
 * Streams the models of one workspace, with paging from the single-argument IPaginatedReader.
 */
namespace Dorrilia.Plugins.Data.Repositories
{
    using Models;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public interface IModelRepository :
        IPaginatedReader<Guid, Model>
    {
        /// <summary>
        /// Lets a token be passed second, where the paged overload expects skip.
        /// </summary>
        IObservable<Model> Read(
            Guid workspaceID,
            CancellationToken cancellationToken
        );

        IObservable<Model> Read(
            Guid workspaceID,
            uint skip = 0,
            uint? take = null,
            CancellationToken cancellationToken = default
        );
    }
}
