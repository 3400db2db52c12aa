/*
 * Finds connections whose workspace or model is not among those the repositories return. The
 * repositories are created lazily from factories. Each value on the selected data source stream
 * swaps in fresh Lazy wrappers, so the next read uses newly built repositories.
 * GetUnmappedConnection is a lazy iterator: repository reads happen only when its result is
 * enumerated, and HasUnmappedConnections stops at the first unmapped connection it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Integrations.Common.UI.Models
{
    public class ConnectionValidator : IConnectionValidator
    {
        private Lazy<IWorkspaceRepository> _workspaceRepository;
        private Lazy<IModelRepository> _modelRepository;
        public IWorkspaceRepository WorkspaceRepository => _workspaceRepository.Value;
        public IModelRepository ModelRepository => _modelRepository.Value;
        public ConnectionValidator(
            IObservable<IDataSourceSettings> selectedDataSourceStream,
            Func<IWorkspaceRepository> workSpaceRepositoryFactory,
            Func<IModelRepository> modelRepositoryFactory)
        {
            _workspaceRepository = new Lazy<IWorkspaceRepository>(workSpaceRepositoryFactory);
            _modelRepository = new Lazy<IModelRepository>(modelRepositoryFactory);
            // Replacing the Lazy wrappers instead of the repositories defers construction until
            // the next read. Switching data sources several times therefore builds nothing until a
            // check runs.
            selectedDataSourceStream.Subscribe(o =>
                                               {
                                                   _workspaceRepository = new Lazy<IWorkspaceRepository>(workSpaceRepositoryFactory);
                                                   _modelRepository = new Lazy<IModelRepository>(modelRepositoryFactory);
                                               });
        }

        public IEnumerable<IConnection> GetUnmappedConnection(IEnumerable<IConnection> connections)
        {
            // Grouping by WorkspaceId lets each workspace's models be read once, however many
            // connections share that workspace.
            var connectionToWorkSpace = connections.GroupBy(c => c.WorkspaceId);
            var userWorkSpaceIds =
                WorkspaceRepository.Read().ToEnumerable().Select(w => w.ID).ToList();

            // remap all connections if no user work spaces match - to fall back to FK workspaces
            if (userWorkSpaceIds.Any() is false)
            {
                var connectionsOfUnmappedWorkspaces = connectionToWorkSpace.SelectMany(s => s);
                foreach (var unmappedWorkspaceConnection in connectionsOfUnmappedWorkspaces)
                {
                    yield return unmappedWorkspaceConnection;
                }

                yield break;
            }

            foreach (var workspaceIds in connectionToWorkSpace)
            {
                // A workspace missing from the user's list makes every connection in it unmapped;
                // otherwise only connections whose ModelId is absent from that workspace's models
                // are returned. Example: workspaces {A} and models of A {m1} turn connections
                // (A,m1), (A,m2), (B,m1) into (A,m2) and (B,m1).
                if (userWorkSpaceIds.Contains(workspaceIds.Key) == false)
                {
                    foreach (var unmapedWorkspaceConnection in workspaceIds.Select(o => o))
                    {
                        yield return unmapedWorkspaceConnection;
                    }
                }
                else
                {
                    var userModelIds =
                        ModelRepository.Read(workspaceIds.Key).ToEnumerable().Select(w => w.ID).ToList();
                    var unmappedModelIds = workspaceIds.Where(c => userModelIds.Contains(c.ModelId) == false);
                    foreach (var unmapedModelConnection in unmappedModelIds)
                    {
                        yield return unmapedModelConnection;
                    }
                }
            }
        }

        public bool HasUnmappedConnections(IEnumerable<IConnection> connections)
        {
            return GetUnmappedConnection(connections).Any();
        }
    }
}
