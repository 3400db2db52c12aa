/*
 * Action that bundles a finished query response with its processing results: the data-success
 * action, the query context, a per-cell property grid, the block ranges and the row and column
 * ranges to delete. Only the data-success action and the query context reach Json.NET output; the
 * grid and range collections carry JsonIgnore. Every member is get-only and set once in the
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;
using Newtonsoft.Json;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class QueryResultProcessingSuccessAction : IAction
	{
		public QueryDataSuccessAction QueryDataSuccessAction { get; }

		public QueryContext QueryContext { get; }

		/// <summary>
		/// Two-dimensional grid of per-cell properties, kept out of serialized output.
		/// </summary>
		[JsonIgnore]
		public CellProperty[,] ApiCellsProperty { get; }

		[JsonIgnore]
		public BlockRanges Blocks { get; }

		[JsonIgnore]
		public List<RangeProperty> RowsToBeDeleted { get; }

		[JsonIgnore]
		public List<RangeProperty> ColumnsToBeDeleted { get; }

		public QueryResultProcessingSuccessAction(QueryDataSuccessAction action,
		                                          QueryContext queryContext,
		                                          CellProperty[,] apiCellsProperty,
		                                          BlockRanges blocks,
		                                          List<RangeProperty> rowsToBeDeleted,
		                                          List<RangeProperty> columnsToBeDeleted)
		{
			this.QueryDataSuccessAction = action;
			this.QueryContext = queryContext;
			this.ApiCellsProperty = apiCellsProperty;
			this.Blocks = blocks;
			this.RowsToBeDeleted = rowsToBeDeleted;
			this.ColumnsToBeDeleted = columnsToBeDeleted;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as QueryResultProcessingSuccessAction);
		}

		public bool Equals(QueryResultProcessingSuccessAction other)
		{
			if (other == null)
			{
				return false;
			}

			// The three core members must be non-null on this instance and equal by their own
			// Equals before the deletion lists are examined at all.
			if (this.QueryDataSuccessAction != null
			    && this.QueryDataSuccessAction.Equals(other.QueryDataSuccessAction)
			    && this.QueryContext != null && this.QueryContext.Equals(other.QueryContext)
			    && this.Blocks != null && this.Blocks.Equals(other.Blocks))
			{
				// Each deletion list matches when both references are the same, including both
				// null, or when their elements match pairwise in order.
				return (this.RowsToBeDeleted == other.RowsToBeDeleted
				        || (this.RowsToBeDeleted != null
				            && this.RowsToBeDeleted.SequenceEqual(other.RowsToBeDeleted)))
				       && (this.ColumnsToBeDeleted == other.ColumnsToBeDeleted
				           || (this.ColumnsToBeDeleted != null
				               && this.ColumnsToBeDeleted.SequenceEqual(other.ColumnsToBeDeleted)));
			}

			// Reached when any core member is null on this side or differs from the other's.
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
