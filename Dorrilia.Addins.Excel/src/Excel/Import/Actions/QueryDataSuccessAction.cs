/*
 * Actions and helpers for query results. The success action carries the connection, result, target
 * sheet and first-import flag, and the stale-metadata failure carries the server's status.
 * QueryContext copies the import's connection and sheet counters from ImportState and compares
 * them by value.
 */
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Redux;
using Quatavio.Service.Client.ClientModel.Data;

namespace Dorrilia.Addins.Excel.Import.Actions
{
    /// <summary>
    /// The server's answer to a connection's query, to be written into the sheet SheetName.
    /// </summary>
    public class QueryDataSuccessAction : IAction
    {
        /// <summary>
        /// ImportActions.QueryData creates this only when both the client status and the result's
        /// status code report success.
        /// </summary>
        public QueryDataSuccessAction(ConnectionModel connection, QueryResult queryResult, string sheetName, bool firstImport)
        {
            Connection = connection;
            QueryResult = queryResult;
            SheetName = sheetName;
            FirstImport = firstImport;
        }

        public ConnectionModel Connection { get; }
        public QueryResult QueryResult { get; }
        public string SheetName { get; }
        /// <summary>
        /// Settable, unlike the other properties; ImportReducer copies it into
        /// ImportState.FirstImport when this action arrives.
        /// </summary>
        public bool FirstImport { get; set; }
    }

    /// <summary>
    /// The query was refused because the module's metadata changed since the connection was made.
    /// </summary>
    public class QueryDataFailedStaleMetadataAction : IAction
    {
        public QueryDataFailedStaleMetadataAction(QueryExecutionStatus queryStatus)
        {
            QueryStatus = queryStatus;
        }

        public QueryExecutionStatus QueryStatus { get; }
    }

    public static class QueryActions
    {
        /// <summary>
        /// Factory wrapping the constructor, as AuthenticationActions does for the login actions.
        /// </summary>
        public static QueryDataFailedStaleMetadataAction QueryDataFailedStaleMetadata(QueryExecutionStatus queryStatus) =>
            new QueryDataFailedStaleMetadataAction(queryStatus);
    }

    /// <summary>
    /// Where an import stands: connection i of n, sheet j of m, and the running sheet count over all connections.
    /// </summary>
    public class QueryContext
    {
        public QueryContext(int currentConnection, int connectionCount, int currentSheet, int globalCurrentSheet, int sheetCount, int totalSheets)
        {
            CurrentConnection = currentConnection;
            ConnectionCount = connectionCount;
            CurrentSheet = currentSheet;
            GlobalCurrentSheet = globalCurrentSheet;
            SheetCount = sheetCount;
            TotalSheets = totalSheets;
        }

        public int CurrentConnection { get; }
        public int ConnectionCount { get; }
        public int CurrentSheet { get; }
        public int GlobalCurrentSheet { get; }
        public int SheetCount { get; }
        public int TotalSheets { get; }

        /// <summary>
        /// Maps ImportState.Connections to ConnectionCount and Sheets to SheetCount. ImportReducer
        /// maps them back when it handles SynchronizeCurrentAction, so a context built from the
        /// state and dispatched again leaves the counters unchanged.
        /// </summary>
        public static QueryContext GetQueryContext(States.ImportState state) =>
            new QueryContext(state.CurrentConnection, state.Connections, state.CurrentSheet, state.GlobalCurrentSheet, state.Sheets, state.TotalSheets);

        /// <summary>
        /// Equal only when all six counters match; for example, two contexts both at connection 2
        /// of 3 and sheet 1 of 4 still differ if their GlobalCurrentSheet differs.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is QueryContext other && CurrentConnection == other.CurrentConnection && ConnectionCount == other.ConnectionCount
            && CurrentSheet == other.CurrentSheet && GlobalCurrentSheet == other.GlobalCurrentSheet
            && SheetCount == other.SheetCount && TotalSheets == other.TotalSheets;

        public override int GetHashCode() => base.GetHashCode();
    }
}
