/*
 * Turns a sparse query result into a grid of CellProperty values, one cell per row combination by
 * column combination. Each cell carries the converted value, whether it is writable, and a format
 * taken from a line item. GetApiCellsProperty picks a handler by where the LINEITEM dimension
 * sits: on pages, one selected line item formats every cell; on rows or columns, each
 * combination's own line item formats its line. Both handlers key the result by flat cell index
 * through MapIndexesToValues and MapWritables, then pass values through ConvertCellValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dorrilia.Addins.Excel.Import.Utils.Grid;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;

namespace Dorrilia.Addins.Excel.Import.Utils.Api
{
    public static class PivotRangeMapper
    {
        public static CellProperty[,] GetApiCellsProperty(ConnectionWorker conWorker, QueryResult queryResult)
        {

            var pageDim = conWorker.Connection.PageDimensions;
            var rowDim = conWorker.Connection.RowDimensions;
            var colDim = conWorker.Connection.ColumnDimensions;
            // This default handler returns null, so with no LINEITEM dimension anywhere the method
            // returns no grid.
            var rangePropertyHandler = new RangePropertyHandler((rDim, rSelectedCombinations, cDim, cSelectedCombinations, pDim, selectedPagesMember, lineItems, result) => null);

            // Pages are checked first, so a LINEITEM page dimension takes priority even when rows
            // or columns also hold one.
            if (pageDim.FirstOrDefault(i => i.Type.Equals("LINEITEM")) != null)
            {
                rangePropertyHandler = PageSelectorHandler;
            }
            else if (rowDim.Exists(x => x.Type.Equals("LINEITEM"))
                     || colDim.Exists(x => x.Type.Equals("LINEITEM")))
            {
                rangePropertyHandler = RowColumnHandler;
            }

            return rangePropertyHandler(rowDim, conWorker.RowLabelCombinations, colDim, conWorker.ColumnLabelCombinations, pageDim, conWorker.SelectedPagesMember, conWorker.LineItems, queryResult);
        }

        public static CellProperty[,] PageSelectorHandler(List<Dimension> rowDimensions, IList<MemberHashedValuesEnumerable> selectedRowCombinations,
            List<Dimension> colDimensions, IList<MemberHashedValuesEnumerable> selectedColCombinations,
            List<Dimension> pagesDim, IDictionary<long, DimensionMember> selectedPagesMember,
            List<LineItem> lineItems, QueryResult queryResult)
        {
            // Applies the single format of the line item chosen on the page axis to every cell. It
            // throws if selectedPagesMember has no entry for the line-item dimension's id.
            var cellMapping = MapIndexesToValues(queryResult);
            var writablesMapping = MapWritables(queryResult);

            var rowLength = selectedRowCombinations.Count;

            var colLength = selectedColCombinations.Count;

            var resultProperty = new CellProperty[rowLength, colLength];

            var lineItemDim = pagesDim.Find(i => i.Type.Equals("LINEITEM"));

            var selectedMember = selectedPagesMember[lineItemDim.Id];

            LineItem lineItem = lineItems.FirstOrDefault(li => li.Id == selectedMember.Id);
            // When no line item matches the selected member, a default LineItemFormat is used for
            // value conversion and format text.
            var lineItemFormat = new LineItemFormat();

            if (lineItem != null)
            {
                lineItemFormat = lineItem.LineItemFormat;
            }

            var text = FormattingHelper.GetFormat(lineItemFormat.GetDerivedFormat());

            for (var i = 0; i < rowLength; i++)
            {
                for (var j = 0; j < colLength; j++)
                {
                    // (colCount - 1) * i + j + i equals i * colCount + j, a row-major index. For
                    // example, with 3 columns, i = 2 and j = 1 gives 2 * 2 + 1 + 2 = 7 = 2 * 3 +
                    // 1.
                    var cellIndexInResultQuery = (selectedColCombinations.Count - 1) * i + j + i;

                    // Indexes absent from the sparse result give null cells; a cell is writable
                    // only if its index is listed in Writables.
                    var cellValue = cellMapping.ContainsKey(cellIndexInResultQuery) ? cellMapping[cellIndexInResultQuery] : null;

                    var cellWriteValue = writablesMapping.ContainsKey(cellIndexInResultQuery);

                    resultProperty[i, j] = new CellProperty(ConvertCellValue(cellValue, lineItemFormat), cellWriteValue, text, lineItemFormat);
                }
            }
            return resultProperty;
        }

        public static CellProperty[,] RowColumnHandler(List<Dimension> rowDimensions, IList<MemberHashedValuesEnumerable> selectedRowCombinations,
            List<Dimension> colDimensions, IList<MemberHashedValuesEnumerable> selectedColCombinations,
            List<Dimension> pagesDim, IDictionary<long, DimensionMember> selectedPagesMember,
            List<LineItem> lineItems, QueryResult queryResult)
        {
            var cellMapping = MapIndexesToValues(queryResult);
            var writablesMapping = MapWritables(queryResult);

            var rowLength = selectedRowCombinations.Count;

            var colLength = selectedColCombinations.Count;

            var resultProperty = new CellProperty[rowLength, colLength];
            // Line items lie along rows or columns. index walks the combinations of that axis in
            // order, and innerLength is the length of the other axis.
            var isRowDimLineItem = rowDimensions.Exists(x => x.Type.Equals("LINEITEM"));

            var innerLength = isRowDimLineItem ? selectedColCombinations.Count : selectedRowCombinations.Count;
            var outerLength = isRowDimLineItem ? selectedRowCombinations.Count : selectedColCombinations.Count;

            var lineItemNestedDimIdx = isRowDimLineItem ?
                rowDimensions.FindIndex(x => x.Type.Equals("LINEITEM")) :
                colDimensions.FindIndex(x => x.Type.Equals("LINEITEM"));

            // Takes, from each combination, the member at the line-item dimension's position; its
            // Id is looked up among lineItems.
            var orderedSortableNestedLineMembers = isRowDimLineItem ?
                selectedRowCombinations.Select(x => x.ToList()[lineItemNestedDimIdx]) :
                selectedColCombinations.Select(x => x.ToList()[lineItemNestedDimIdx]);
            LineItem lineItem;
            LineItemFormat lineItemFormat = new LineItemFormat();
            var defaultText = FormattingHelper.GetFormat(lineItemFormat.GetDerivedFormat());
            var index = 0;
            foreach (var eachMember in orderedSortableNestedLineMembers)
            {
                var lineItemId = eachMember.Id; // to have a closure
                lineItem = lineItems.FirstOrDefault(l => l.Id == lineItemId);
                // An unknown line item fills its whole line with empty, read-only cells in the
                // default format, without reading any result values.
                if (lineItem == null)
                {
                    for (var innerIterator = 0; innerIterator < innerLength; innerIterator++)
                    {
                        var outerIterator = isRowDimLineItem ? index : innerIterator;
                        var innerOrder = isRowDimLineItem ? innerIterator : index;
                        resultProperty[outerIterator, innerOrder] = new CellProperty(null, false, defaultText, lineItemFormat);
                    }

                    index++;
                }
                else
                {
                    var itemFormat = lineItem.LineItemFormat;
                    var text = FormattingHelper.GetFormat(lineItem.LineItemFormat.GetDerivedFormat());
                    for (var innerIterator = 0; innerIterator < innerLength; innerIterator++)
                    {
                        // Both branches give row * colCount + col. For example, with line items on
                        // 4 columns, row 2 and column 1 give (4 - 1) * 2 + 2 + 1 = 9 = 2 * 4 + 1.
                        var cellIndexInResultQuery =
                            (isRowDimLineItem ? (innerLength - 1) * index : (outerLength - 1) * innerIterator) +
                            innerIterator + index;

                        var cellValue = cellMapping.ContainsKey(cellIndexInResultQuery) ?
                            cellMapping[cellIndexInResultQuery] :
                            null;

                        var cellWriteValue = writablesMapping.ContainsKey(cellIndexInResultQuery);

                        // Maps back to grid coordinates so the first array index is always the
                        // row.
                        var outerIterator = isRowDimLineItem ? index : innerIterator;
                        var innerOrder = isRowDimLineItem ? innerIterator : index;
                        resultProperty[outerIterator, innerOrder] = new CellProperty(ConvertCellValue(cellValue, itemFormat), cellWriteValue, text, itemFormat);
                    }

                    index++;
                }
            }
            return resultProperty;
        }

        public static object ConvertCellValue(object cellValue, LineItemFormat lineItemFormat)
        {
            // The format's data type picks the conversion: DATE and DATETIME go through their
            // converters, TEXT becomes a link value unless its text type is Formula, and
            // everything else is returned unchanged.
            var dataType = lineItemFormat.DataType;
            if (dataType.ToDataType().Equals(DataType.DATE))
            {
                return ConvertToDate(cellValue);
            }
            if (dataType.ToDataType().Equals(DataType.DATETIME))
            {
                return ConvertDateTimeToValue(cellValue, lineItemFormat);
            }
            if (dataType.ToDataType().Equals(DataType.TEXT))
            {
                if (lineItemFormat.TextType == TextType.Formula)
                {
                    return cellValue;
                }
                return ConvertToLink(cellValue, lineItemFormat.TextType);
            }
            return cellValue;
        }
        
        private static object ConvertToLink(object cellValue, TextType textType)
        {
            // Only non-empty strings produce a link value; empty strings and non-string values
            // become null.
            if ((cellValue is string)) {
                if(String.IsNullOrEmpty((string) cellValue))
                {
                    return null;
                }
                return DorriliaFormatToExcelFormula.GetUrlOrMailValue((string) cellValue, textType);
            }
            return null;
        }
        
        public static object ConvertToDate(object cellValue)
        {
            // DateTime values pass through and strings are parsed by ParseDorriliaDate. Long
            // values throw NotSupportedException, and null or any other type gives null.
            if (cellValue == null)
            {
                return null;
            }

            if (cellValue is DateTime)
            {
                return cellValue;
            }

            if (cellValue is string)
            {
                return DateTimeFormatHelper.ParseDorriliaDate((string) cellValue);
            }

            if (cellValue is long)
            {
                throw new NotSupportedException();
            }

            return null;
        }

        public static object ConvertDateTimeToValue(object cellValue, LineItemFormat lineItemFormat)
        {
            if (cellValue == null)
            {
                return null;
            }

            var val = 0;
            // A value whose text parses as -1 gives null before any type check.
            if(int.TryParse(cellValue.ToString(), out val) && val == -1)
            {
                return null;
            }
            
            if (cellValue is DateTime)
            {
                throw new NotSupportedException();
            }
            
            if (cellValue is string value)
            {
                var periodType = lineItemFormat.PeriodType;
                
                // Month, Quarter, and Date strings without "-" are read as four year digits then
                // two month digits, so "202403" becomes "03 2024". Strings shorter than six
                // characters make Substring throw. Period types outside these cases leave the
                // switch and end as null.
                switch (periodType)
                {
                    case PeriodType.None:
                        return value;
                    case PeriodType.Date:
                        if (value.Contains("-"))
                        {
                            // Strings containing "-" are parsed and printed as abbreviated month
                            // and two-digit year in en-GB; a date in March 2024 becomes "Mar 24".
                            return DateTimeFormatHelper.ParseDorriliaDate(cellValue.ToString())
                                .ToString("MMM yy", CultureInfo.CreateSpecificCulture("en-GB"));
                        }
                        var yearD = value.Substring(0, 4);
                        var monthD = value.Substring(4, 2);
                        return $"{monthD} {yearD}";
                    case PeriodType.Month:
                        var year = value.Substring(0, 4);
                        var month = value.Substring(4,2);
                        return $"{month} {year}";
                    case PeriodType.Quarter:
                        var yearQ = value.Substring(0, 4);
                        var monthQ = value.Substring(4, 2);
                        return $"{monthQ} {yearQ}";
                    case PeriodType.Year:
                        return value;
                }
            }

            if (cellValue is long)
            {
                throw new NotSupportedException();
            }

            return null;
        }
        
        private static Dictionary<int, object> MapIndexesToValues(QueryResult queryResult)
        {
            // Pairs Index[i] with Values[i], and a missing list counts as empty. If Values is
            // shorter than Index, the lookup throws; a repeated index makes Add throw
            // ArgumentException.
            var cellMapping = new Dictionary<int, object>();
            var indexes = queryResult.Index ?? new List<int>();
            var values = (List<object>) queryResult.Values ?? new List<object>();
            for (var i = 0; i < indexes.Count; i++)
            {
                cellMapping.Add(indexes[i], values[i]);
            }
            return cellMapping;
        }

        private static Dictionary<int, bool> MapWritables(QueryResult queryResult)
        {
            // Each writable entry is parsed as an int cell index. Non-numeric entries throw
            // FormatException, and duplicates make ToDictionary throw ArgumentException.
            return
                (queryResult.Writables ?? new List<string>())
                .ToDictionary(
                    int.Parse,
                    writable => true
                );
        }
    }
}
