/*
 * Defines the connection action objects that are dispatched as IConnectionAction values, each
 * carrying the data for one step, such as reloading dimensions or members, loading, creating,
 * persisting or selecting connections. Every class has value equality: strings are compared by
 * content, lists pairwise and in order with SequenceEqual, and member dictionaries through
 * DictionaryListComparer and DictionaryComparer. CreatePivotedConnectionAction wraps a
 * CreateConnectionAction and compares through it. The payload is set once, in each constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Actions {
    /// <summary>
    /// Carries one connection's dimensions split by axis into row, column and page lists, which are
    /// stored exactly as passed.
    /// </summary>
    public class ReloadConnectionDimensionsAction : IConnectionAction {
        public string ConnectionId { get; }
        public List<Dimension> RowDimensions { get; }
        public List<Dimension> ColumnDimensions { get; }
        public List<Dimension> PageDimensions { get; }

        public ReloadConnectionDimensionsAction(string connectionId, List<Dimension> rowDims,
            List<Dimension> colDims, List<Dimension> pageDims) {
            ConnectionId = connectionId;
            RowDimensions = rowDims;
            ColumnDimensions = colDims;
            PageDimensions = pageDims;
        }

        /// <summary>
        /// The "as" cast turns null or any other type into null, which the typed overload rejects,
        /// so an action never equals a different action class.
        /// </summary>
        public override bool Equals(object obj) {
            return Equals(obj as ReloadConnectionDimensionsAction);
        }

        public bool Equals(ReloadConnectionDimensionsAction other) {
            if(other == null) {
                return false;
            }

            if(ConnectionId == other.ConnectionId || (ConnectionId != null && ConnectionId.Equals(other.ConnectionId))) {
                // A list matches when both sides are the same instance or both are null; otherwise
                // the elements are compared pairwise in order. So pages [A, B] against [B, A] make
                // the actions unequal even when the ids and the other lists match.
                if(PageDimensions == other.PageDimensions || (PageDimensions != null && PageDimensions.SequenceEqual(other.PageDimensions))) {
                    if(RowDimensions == other.RowDimensions || (RowDimensions != null && RowDimensions.SequenceEqual(other.RowDimensions))) {
                        if(ColumnDimensions == other.ColumnDimensions || (ColumnDimensions != null && ColumnDimensions.SequenceEqual(other.ColumnDimensions))) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Carries member data for one connection keyed by dimension id: all members per dimension, the
    /// selected members per dimension, and one selected page member per dimension.
    /// </summary>
    public class ReloadConnectionMembersAction : IConnectionAction {
        public string ConnectionId { get; }
        public IDictionary<long, List<DimensionMember>> MbrsByDimId { get; }
        public IDictionary<long, List<DimensionMember>> SelectedMbrsByDimId { get; }
        public IDictionary<long, DimensionMember> SelectedPageMbrsByDimId { get; }

        public ReloadConnectionMembersAction(string connectionId, IDictionary<long, List<DimensionMember>> mbrsByDimId,
            IDictionary<long, List<DimensionMember>> selectedMbrsByDimId,
            IDictionary<long, DimensionMember> selectedPageMbrsByDimId) {
            ConnectionId = connectionId;
            MbrsByDimId = mbrsByDimId;
            SelectedMbrsByDimId = selectedMbrsByDimId;
            SelectedPageMbrsByDimId = selectedPageMbrsByDimId;
        }

        public override bool Equals(object obj) {
            return Equals(obj as ReloadConnectionMembersAction);
        }

        public bool Equals(ReloadConnectionMembersAction other) {
            if(other == null) {
                return false;
            }

            if(ConnectionId == other.ConnectionId || (ConnectionId != null && ConnectionId.Equals(other.ConnectionId))) {
                // The id and all three dictionaries must match. The list-valued maps go through
                // DictionaryListComparer and the single-member map goes through the static
                // DictionaryComparer.Equals.
                if(DictionaryListComparer<long, DimensionMember>.SequenceEquals(MbrsByDimId, other.MbrsByDimId) &&
                   DictionaryListComparer<long, DimensionMember>.SequenceEquals(SelectedMbrsByDimId, other.SelectedMbrsByDimId) &&
                   DictionaryComparer<long, DimensionMember>.Equals(SelectedPageMbrsByDimId, other.SelectedPageMbrsByDimId)) {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Carries the full list of connection models to load. Its setter is private and is assigned
    /// only in the constructor.
    /// </summary>
    public class LoadConnections : IConnectionAction {
        public List<ConnectionModel> Connections { get; private set; }

        public LoadConnections(List<ConnectionModel> connections) {
            Connections = connections;
        }

        public override bool Equals(object obj) {
            return Equals(obj as LoadConnections);
        }

        public bool Equals(LoadConnections other) {
            if(other == null) {
                return false;
            }

            // Equal when both hold the same list instance, or the same connections in the same
            // order as judged by ConnectionModel equality.
            if(Connections == other.Connections || (Connections != null && Connections.SequenceEqual(other.Connections))) {
                return true;
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// The action that signals to create a connection to a specific view.
    /// </summary>
    public class CreateConnectionAction : IConnectionAction {
        public ConnectionModel Connection { get; }

        /// <summary>
        /// The constructor for the <see cref="CreateConnectionAction"/>.
        /// </summary>
        /// <param name="connection">The connection to create.</param>
        public CreateConnectionAction(ConnectionModel connection) {
            Connection = connection;
        }

        public override bool Equals(object obj) {
            return Equals(obj as CreateConnectionAction);
        }

        public bool Equals(CreateConnectionAction other) {
            if(other == null) {
                return false;
            }

            // Equality defers to ConnectionModel.Equals, unless both sides hold the same instance
            // or both are null.
            if(Connection == other.Connection || (Connection != null && Connection.Equals(other.Connection))) {
                return true;
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

    /// <summary>
    /// The action that signals to create a pivoted connection to a specific view.
    /// </summary>
    public class CreatePivotedConnectionAction : IConnectionAction {
        /// <summary>
        /// Wraps a create action for the pivoted case. PivotWarningReducers copies the wrapped
        /// action into PivotWarningState.
        /// </summary>
        public CreateConnectionAction CreateConnectionAction { get; }

        /// <summary>
        /// The constructor for the <see cref="CreatePivotedConnectionAction"/>.
        /// </summary>
        /// <param name="connectionAction">The create connection action.</param>
        public CreatePivotedConnectionAction(CreateConnectionAction connectionAction) {
			CreateConnectionAction = connectionAction;
        }

        public override bool Equals(object obj) {
            return Equals(obj as CreatePivotedConnectionAction);
        }

        public bool Equals(CreatePivotedConnectionAction other) {
            if(other == null) {
                return false;
            }

            // Two pivoted actions are equal whenever their wrapped create actions are equal, so
            // equality comes down to the connection model.
            return (CreateConnectionAction == other.CreateConnectionAction || (CreateConnectionAction != null && CreateConnectionAction.Equals(other.CreateConnectionAction)));
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

    /// <summary>
    /// The action that signals that a connection has been created for a dorrilia view.
    /// </summary>
    public class ConnectionCreatedAction : IConnectionAction {
        public string ConnectionId { get; }
        /// <summary>
        /// Backing field for FirstImport. The private setter is used only by the constructor.
        /// </summary>
        private bool _firstImport;
        public bool FirstImport {
            get => _firstImport;
            private set => _firstImport = value;
        }

        public ConnectionCreatedAction(string connectionId, bool firstImport) {
            ConnectionId = connectionId;
            FirstImport = firstImport;
        }

        public override bool Equals(object obj) {
            return Equals(obj as ConnectionCreatedAction);
        }

        public bool Equals(ConnectionCreatedAction other) {
            if(other == null) {
                return false;
            }

            if(ConnectionId == other.ConnectionId || (ConnectionId != null && ConnectionId.Equals(other.ConnectionId))) {
                // Both the id and the flag must match, so the same id with FirstImport true and
                // false gives unequal actions.
                if(FirstImport == other.FirstImport) {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Pairs a connection model with the name of the sheet it relates to.
    /// </summary>
    public class PersistConnectionAction : IConnectionAction {
        public ConnectionModel Connection { get; }
        public string SheetName { get; }

        public PersistConnectionAction(ConnectionModel conn, string sheetName) {
            Connection = conn;
            SheetName = sheetName;
        }

        public override bool Equals(object obj) {
            return Equals(obj as PersistConnectionAction);
        }

        public bool Equals(PersistConnectionAction other) {
            if(other == null) {
                return false;
            }

            // The connection and the sheet name must both match. Since == on strings compares
            // contents, two null names or two equal names pass the sheet check.
            if((Connection == other.Connection || (Connection != null && Connection.Equals(other.Connection))) &&
                (SheetName == other.SheetName || (SheetName != null && SheetName.Equals(other.SheetName)))) {
                return true;
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Carries only the id of the connection to select.
    /// </summary>
    public class SelectConnectionAction : IConnectionAction {
        public string ConnectionId { get; }

        public SelectConnectionAction(string connectionId) {
            ConnectionId = connectionId;
        }

        public override bool Equals(object obj) {
            return Equals(obj as SelectConnectionAction);
        }

        public bool Equals(SelectConnectionAction other) {
            if(other == null) {
                return false;
            }

            // String == already compares contents, so "c1" equals "c1" and two null ids are also
            // equal.
            if(ConnectionId == other.ConnectionId || (ConnectionId != null && ConnectionId.Equals(other.ConnectionId))) {
                return true;
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
