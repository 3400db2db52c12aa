/*
 * Builds header grids and member combinations for an import, and decides whether a query response
 * failed. GetCartesianProductDim crosses the selected members of the given dimensions into
 * combinations. DimensionToColumns and DimensionToRows lay those combinations out as header cells.
 * Each header cell holds a CHOOSE formula that displays the member's label while keeping its id in
 * the formula text.
 */
using Dorrilia.CoreLib.Linq2d;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;

namespace Dorrilia.Addins.Excel.Import.Utils.Api
{
    public static class QueryResultManager
    {
        public static readonly string TimeDimensionName = "Time";
        
        public static readonly List<string> FormulaFormats =
            new List<string> { "EMAIL_ADDRESS", "DRILLTHRU_URI" };
        
        public static CellProperty[,] DimensionToColumns(IList<MemberHashedValuesEnumerable> combinations, int dimCount)
        {
            // Each combination fills one column, with its members running downward in order.
            // dimCount must be at least the length of every combination, or the array write throws
            // IndexOutOfRangeException.
            var grid = new CellProperty[dimCount, combinations.Count];

            var columnIndex = 0;

            foreach (var combinationIterator in combinations)
            {
                var rowIndex = 0;
                
                foreach (var member in combinationIterator)
                {
                    grid[rowIndex++, columnIndex] = new CellProperty(GetHeaderCellFormula(member));
                }

                columnIndex++;
            }

            return grid;
        }
        
        public static CellProperty[,] DimensionToRows(IList<MemberHashedValuesEnumerable> combinations, int dimCount)
        {
            // Same layout transposed: one row per combination, with members running across.
            var grid = new CellProperty[combinations.Count, dimCount];

            var rowIndex = 0;

            foreach (var combinationIterator in combinations)
            {
                var colIndex = 0;
                
                foreach (var member in combinationIterator)
                {
                    grid[rowIndex, colIndex++] = new CellProperty(GetHeaderCellFormula(member));
                }

                rowIndex++;
            }
            
            return grid;
        }

        public static string GetHeaderCellFormula(DimensionMember member)
        {
            // CHOOSE(2, ...) displays its second argument, the label, or the name when the label
            // is null or empty. For id 17 and label Sales this gives =CHOOSE(2, "17", "Sales").
            return $"=CHOOSE(2, \"{member.Id}\", \"{SerializerHelper.EscapeFormula(string.IsNullOrEmpty(member.Label) ? member.Name : member.Label)}\")";
        }

        public static IList<MemberHashedValuesEnumerable>
            GetCartesianProductDim(ConnectionModel connection, List<Dimension> dimItems)
        {
            var selectedDimensions = new List<List<DimensionMember>>();
            // The order of dimItems fixes member order inside each combination. A dimension
            // without an entry in SelectedMembersByDimensionId throws KeyNotFoundException. Two
            // members crossed with three give six combinations.
            foreach (var i in Enumerable.Range(0, dimItems.Count))
            {
                selectedDimensions.Add(
                    connection.SelectedMembersByDimensionId[dimItems[i].Id]);
            }

            return selectedDimensions.CartesianProduct().ToList().Select(x => new MemberHashedValuesEnumerable(x.ToList())).ToList();
        }
        
        public static IList<MemberHashedValuesEnumerable>
            GetCartesianProductDimWithOnlyMembersIds(ConnectionModel connection, List<Dimension> dimItems)
        {
            // Replaces SelectedMembersByDimensionId on the connection itself with id-only members
            // that have no label or name, and this change remains after the call.
            connection.SelectedMembersByDimensionId = connection.SelectedMemberIdsByDimensionId
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => kvp.Value.Select(x => new DimensionMember { Id = x }).ToList());
            return GetCartesianProductDim(connection, dimItems);
        }

        public static bool IsQueryResultOnError(this QueryCode status)
        {
            return status == QueryCode.QueryInvalid ||
                   status == QueryCode.Failure ||
                   status == QueryCode.Timeout ||
                   status == QueryCode.ResourceNotRecognised ||
                   status == QueryCode.ModelUnavailable ||
                   status == QueryCode.AccessDenied;
        }

        public static bool IsInErrorState(this ClientResponse<QueryResult> response)
        {
            // A null response, a server failure, an unknown failure, or Gone counts as an error;
            // any other status defers to the item's query code.
            if (response == null)
            {
                return true;
            }
            
            if (response.Status == ClientStatus.ServerFailure ||
                response.Status == ClientStatus.UnknownFailure ||
                response.Status == ClientStatus.Gone)
            {
                return true;
            }

            return QueryResultManager.IsQueryResultOnError(response.Item.Status.Code);
        }

    }
}
