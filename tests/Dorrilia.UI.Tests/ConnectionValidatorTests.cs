/*
 * Tests that ConnectionValidator reports connections whose workspace or model the repositories do
 * not return. The stub repositories emit one record for each id passed in, and they ignore paging
 * and cancellation. The stub connection carries only a workspace id and a model id. The settings
 * stream never emits, so only the repository lookups decide the result.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Xunit;

namespace Dorrilia.UI.Tests
{
    public class ConnectionValidatorTests
    {
        /// <summary>
        /// These ids are created fresh on each run. No stub ever returns Gone or Budget.
        /// </summary>
        private static readonly Guid Finance = Guid.NewGuid(), Sales = Guid.NewGuid(), Gone = Guid.NewGuid(), Budget = Guid.NewGuid();

        [Fact]
        public void ConnectionsToWorkspacesOrModelsTheUserCannotSeeAreUnmapped()
        {
            var onVisibleModel = new Connection(Finance, Sales);
            // The workspace is visible, but the random model id matches nothing.
            var onMissingModel = new Connection(Finance, Guid.NewGuid());
            // Neither the workspace nor the model is returned by the stubs.
            var onMissingWorkspace = new Connection(Gone, Budget);
            var validator = new ConnectionValidator(Observable.Never<IDataSourceSettings>(),
                () => new Workspaces(Finance), () => new Models(Sales));

            var unmapped = validator.GetUnmappedConnection(new IConnection[] { onVisibleModel, onMissingModel, onMissingWorkspace }).ToList();

            // The unmapped connections are expected in the same order as the input.
            Assert.Equal(new IConnection[] { onMissingModel, onMissingWorkspace }, unmapped);
            Assert.False(validator.HasUnmappedConnections(new IConnection[] { onVisibleModel }));
            // With no workspaces at all, even a connection whose model is visible counts as
            // unmapped, so a visible model alone does not make a connection mapped.
            Assert.True(new ConnectionValidator(Observable.Never<IDataSourceSettings>(), () => new Workspaces(), () => new Models(Sales))
                .HasUnmappedConnections(new IConnection[] { onVisibleModel }));
        }

        private class Connection : IConnection
        {
            public Connection(Guid workspaceId, Guid modelId) { WorkspaceId = workspaceId; ModelId = modelId; }
            /// <summary>
            /// Each instance gets a new Guid, so every stub connection is distinct.
            /// </summary>
            public Guid Guid { get; } = Guid.NewGuid();
            public Guid ModelId { get; }
            public Guid WorkspaceId { get; }
            public long SheetId => 1;
            public string Name => "Connection";
            public Guid? GroupId => null;
            public DateTime LastRefreshed => DateTime.MinValue;
        }

        private class Workspaces : IWorkspaceRepository
        {
            private readonly Guid[] _ids;
            public Workspaces(params Guid[] ids) => _ids = ids;
            public IObservable<Workspace> Read(CancellationToken cancellationToken) => Read(0, null, cancellationToken);
            /// <summary>
            /// Ignores skip, take and the token. It emits one workspace per stored id and then
            /// completes.
            /// </summary>
            public IObservable<Workspace> Read(uint skip = 0, uint? take = null, CancellationToken cancellationToken = default) =>
                _ids.Select(id => new Workspace { ID = id }).ToObservable();
        }

        private class Models : IModelRepository
        {
            private readonly Guid[] _ids;
            public Models(params Guid[] ids) => _ids = ids;
            public IObservable<Model> Read(Guid workspaceID, CancellationToken cancellationToken) => Read(workspaceID, 0, null, cancellationToken);
            /// <summary>
            /// Ignores workspaceID, so every workspace reports the same set of models.
            /// </summary>
            public IObservable<Model> Read(Guid workspaceID, uint skip = 0, uint? take = null, CancellationToken cancellationToken = default) =>
                _ids.Select(id => new Model { ID = id }).ToObservable();
        }
    }
}
