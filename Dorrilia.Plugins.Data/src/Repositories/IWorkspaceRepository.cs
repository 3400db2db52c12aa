/*
 * Exposes workspaces as an observable stream, read either with just a cancellation token or paged
 * by optional skip and take.
 */
using Dorrilia.Plugins.Data.Models;
using System;
using System.Threading;

namespace Dorrilia.Plugins.Data.Repositories
{
    public interface IWorkspaceRepository : IPaginatedReader<Workspace>
    {
        IObservable<Workspace> Read(CancellationToken cancellationToken);

        IObservable<Workspace> Read(uint skip = 0, uint? take = null,
            CancellationToken cancellationToken = default(CancellationToken));
	}
}
