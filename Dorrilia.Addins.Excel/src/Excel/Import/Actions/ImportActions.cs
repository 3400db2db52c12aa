/*
 * Turns a connection's dimension selections into a query and runs it for a sheet, and reports
 * query failures to the store. BuildQueryData builds the query with ConnectionToQuery, then hands
 * it to QueryData with the sheet name and first-import flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Quatavio.Service.Client;
using Quatavio.Service.Client.Builders;
using Quatavio.Service.Client.ClientModel.Data;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public static partial class ImportActions
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public static void BuildQueryData(ConnectionModel connection, string sheetName, bool firstImport)
		{
			Query query = ConnectionToQuery(connection);
			QueryData(connection, query, sheetName, firstImport);
		}

		public static AsyncAction<AppState> RefreshWithStaleMetadata()
		{
			return (dispatch, getState) =>
			{
				var connection = getState();
				_ = connection.Connection.GetSelectedConnection().Stale;

				return null;
			};
		}

		/// <summary>
		/// Always dispatches the failure action and then SynchronizeCancel. The stale-metadata
		/// action follows only when a status is given and its code is MetadataStale, so the default
		/// null status never triggers it.
		/// </summary>
		private static void DispatchErrorActions(Dispatcher dispatch, QueryExecutionStatus queryStatus = null)
		{
			dispatch(new QueryDataFailedAction());
			dispatch(SynchronizeActions.SynchronizeCancel());
			if (queryStatus != null && queryStatus.Code == QueryCode.MetadataStale)
			{
				dispatch(QueryActions.QueryDataFailedStaleMetadata(queryStatus));
			}
		}

		private static Query ConnectionToQuery(ConnectionModel connection)
		{
			var qb = new QueryBuilder();
			// Row and column dimensions become axes in list order, each with every member id
			// selected for it, looked up by dimension id.
			connection.RowDimensionIds
				.ForEach(rowDimId => qb = qb
					.Axis("row", rowDimId, connection.SelectedMemberIdsByDimensionId[rowDimId].ToArray()));
			connection.ColumnDimensionIds
				.ForEach(colDimId => qb = qb
					.Axis("column", colDimId, connection.SelectedMemberIdsByDimensionId[colDimId].ToArray()));
			// Each page dimension becomes a SLICER axis holding only its single selected member,
			// e.g. page dimension 7 with selection 42 gives an axis of [42].
			for (int index = 0; index < connection.PageDimensionIds.Count; index++)
			{
				var pageDimensionId = connection.PageDimensionIds[index];
				var selection = connection.SelectedPagesMemberIdsByDimensionId[pageDimensionId];
				var items = new List<long>() { selection };
				qb = qb.Axis("SLICER", pageDimensionId, items.ToArray());
			}
			return qb.Build();
		}

		public static StepImport NextStepImport(ImportStep step)
		{
			return new StepImport(step);
		}
	}
}
