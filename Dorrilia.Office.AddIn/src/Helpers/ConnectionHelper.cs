/*
 * Turns a view's cell data and view definition into a preview ViewDataTable whose DataTable holds
 * header ids, header labels and formatted cell text. GenerateDocumentConnection copies a
 * ConnectionViewModel into a DocumentConnection, and BuildViewDataTable reads ids back from one,
 * fetching dimensions and members through the service when the caller supplies none.
 * CreateViewDataTableInternal sizes the table, capped at 75 data rows and columns, and
 * CreateDataTable fills it in four ordered steps: column header, row header, raw values,
 * formatting. Each later step indexes rows and columns that the earlier ones created. The
 * allMembers dictionary, keyed by dimension id, is the shared lookup for member labels and for
 * line items, which sit under the entry whose Dimension is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;

namespace Dorrilia.Office.AddIn.Helpers
{
    /// <summary>
    /// Holds no per-instance state; every member is static and shares the one logger.
    /// </summary>
    public class ConnectionHelper
    {
        private static ILoggingProxy _log = new LoggingFactory<ConnectionHelper>().Create();
        /// <summary>
        /// Upper bound on data rows and on data columns in the preview. A view with 120 row member
        /// tuples yields 75 data rows and IsTruncated set to true.
        /// </summary>
        private const int DEF_TABLELIMIT = 75;

        /// <summary>
        /// Copies the identity, naming and axis-specification fields from the view model into a new
        /// DocumentConnection. Columns, Rows, Pages and TempSourceFile start as empty strings. A
        /// null view model is logged as an error and then raises ArgumentNullException.
        /// </summary>
        public static DocumentConnection GenerateDocumentConnection(ConnectionViewModel activeConnection)
        {
            if (activeConnection == null)
            {
                _log.Error("ConnectionHelper ActiveConnection is null");
                throw new ArgumentNullException("ActiveConnection is null");
            }

            var newConnection = new DocumentConnection
            {
                Id = activeConnection.Id,
                Connection = activeConnection.ConnectionName,
                ApiUrl = activeConnection.ApiUrl,
                Workspace = activeConnection.WorkspaceName,
                Customer = activeConnection.CustomerName,
                Model = activeConnection.ModelName,
                Module = activeConnection.ModuleName,
                View = activeConnection.ViewName,
                CustomerId = activeConnection.CustomerId,
                WorkspaceId = activeConnection.WorkspaceId,
                ModelId = activeConnection.ModelId,
                ModuleId = activeConnection.ModuleId,
                ViewId = activeConnection.ViewId,
                Columns = "",
                Rows = "",
                Pages = "",
                TempSourceFile = "",
                IsAccessible = activeConnection.IsAccessible,
                PageAxisSpecifications = activeConnection.PageAxisSpecifications,
                ColumnAxisSpecification = activeConnection.ColumnAxisSpecification,
                RowAxisSpecification = activeConnection.RowAxisSpecification
            };

            return newConnection;
        }

        /// <summary>
        /// WorkspaceId and ModelId must be GUID strings and ModuleId a long in text form, or the
        /// Guid constructor and long.Parse throw FormatException before any work starts. Passing
        /// allMembers lets the caller reuse an earlier fetch.
        /// </summary>
        public static ViewDataTable BuildViewDataTable(IList<CellData> viewData
            , Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> pageDimensions
            , ViewDefinition viewDef
            , QUATAVIOService quatavio
            , CancellationToken cancellationToken
            , DocumentConnection docConnection
            , Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers = null)
        {
            var workspaceId = new Guid(docConnection.WorkspaceId);
            var modelId = new Guid(docConnection.ModelId);
            var moduleId = long.Parse(docConnection.ModuleId);

            if (allMembers == null)
            {
                // The fetch happens only when no members were passed in, and the cancellation
                // token goes with that call.
                allMembers = quatavio.GetDimensionsAndMembers(workspaceId, modelId, moduleId, cancellationToken);
            }


            var viewDataTable = CreateViewDataTableInternal(viewData, viewDef, allMembers, moduleId, docConnection.Id);
            return viewDataTable;
        }

        /// <summary>
        /// Derives the header maps and the table sizes from the view definition, then hands off to
        /// CreateDataTable. Dimensions are taken from entries with a non-null Dimension. The module
        /// id is not among them, so when it appears on an axis it is added by hand under the label
        /// Line Items.
        /// </summary>
        private static ViewDataTable CreateViewDataTableInternal(IList<CellData> viewData
            , ViewDefinition viewDef
            , Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers
            , long moduleId, int connectionId)
        {
            var dimensions = allMembers.Where(x => x.Value.Dimension != null).Select((KeyValuePair<long, (Dimension Dimension, List<IDimensionMetaData> Members)> x) => x.Value.Dimension).ToList();

            // Maps dimension id to name for each known dimension listed on the column axis.
            // Entries are added in the order of the dimensions list, not in the order of the axis.
            var columnLists = dimensions.Where((Dimension dim) => viewDef.Definition.ColumnAxis.DimensionIDs.Contains(dim.ID)).ToDictionary((Dimension d) => d.ID, (Dimension d) => d.Name);
            if (viewDef.Definition.ColumnAxis.DimensionIDs.Contains(moduleId))
            {
                columnLists.Add(moduleId, "Line Items");
            }

            var rowLists = dimensions.Where((Dimension dim) => viewDef.Definition.RowAxis.DimensionIDs.Contains(dim.ID)).ToDictionary((Dimension d) => d.ID, (Dimension d) => d.Name);
            if (viewDef.Definition.RowAxis.DimensionIDs.Contains(moduleId))
            {
                rowLists.Add(moduleId, "Line Items");
            }

            // Builds one entry per page selector. ListName is null when the page's dimension id is
            // not among the known dimensions.
            var pageSelectorLists = viewDef.Definition.PageAxis.Pages.Select(p => new ViewDataTablePages() { ListId = p.DimensionID.ToString(), ListName = dimensions.FirstOrDefault(dim => dim.ID == p.DimensionID)?.Name, CurrentElementId = p.SelectedDimensionMemberID }).ToList();

            var allRowMemebersCount = viewDef.Definition.RowAxis.DimensionMembersIDs.Length;
            var allColumnMemebersCount = viewDef.Definition.ColumnAxis.DimensionMembersIDs.Length;
            // Applies the 75 cap: 200 column member tuples give 75 data columns, while 10 give 10.
            var numberOfDataColumns = Math.Min(allColumnMemebersCount, DEF_TABLELIMIT);
            var numberOfDataRows = Math.Min(allRowMemebersCount, DEF_TABLELIMIT);
            var numberOfListsOnColumns = viewDef.Definition.ColumnAxis.DimensionIDs.Length;
            var numberOfListsOnRows = viewDef.Definition.RowAxis.DimensionIDs.Length;

            // Zero counts are raised to 1 so that an empty axis still yields one data row or
            // column. The list counts stored in the table keep their true values, and the raised
            // copies only size the arrays.
            numberOfDataColumns = numberOfDataColumns == 0 ? 1 : numberOfDataColumns;
            numberOfDataRows = numberOfDataRows == 0 ? 1 : numberOfDataRows;
            var tableListsOnColumns = numberOfListsOnColumns == 0 ? 1 : numberOfListsOnColumns;
            var tableListsOnRows = numberOfListsOnRows == 0 ? 1 : numberOfListsOnRows;

            // Each array is sized as header rows plus data rows by two columns per row list (an id
            // and a label) plus data columns. For example, 3 data rows, 2 column lists, 1 row list
            // and 4 data columns give 5 by 6. The axis specification strings are fixed literals
            // and do not depend on viewDef.
            var viewDataTable = new ViewDataTable
            {
                ConnectionId = connectionId,
                ColumnAxisSpecification = "{\r\n  \"axisDefinitionIdentifier\": \"\",\r\n  \"axisDefinition\": {\r\n    \"type\": \"FULL_DIMENSION\",\r\n    \"dimensionIdentifier\": \"_20000000004_\",\r\n    \"guid\": \"6E222E9BA7414B92A8A2DFA6D3829D30\"\r\n  }\r\n}",
                ColumnLists = columnLists,
                ColumnTimeIndex = -1,
                HiddenDimensions = new List<long[]>(),
                IsTimeOnColumn = false,
                IsTimeOnRow = false,
                IsTimeWithAgregates = false,
                IsTruncated = numberOfDataRows < allRowMemebersCount || numberOfDataColumns < allColumnMemebersCount,
                NumberOfDataColumns = numberOfDataColumns,
                NumberOfDataColumnsHidden = 0,
                NumberOfDataRows = numberOfDataRows,
                NumberOfDataRowsHidden = 0,
                NumberOfHiddenColumnHeaders = 0,
                NumberOfHiddenRowHeaders = 0,
                NumberOfListsOnColumns = numberOfListsOnColumns,
                NumberOfListsOnRows = numberOfListsOnRows,
                NumberOfListsPageSelectors = viewDef.Definition.PageAxis.Pages.Length,
                PageAxisSpecifications = new List<string>(3)
                {
                    "{\r\n  \"axisDefinitionIdentifier\": \"\",\r\n  \"axisDefinition\": {\r\n    \"type\": \"FULL_DIMENSION\",\r\n    \"dimensionIdentifier\": \"_101000000102_\",\r\n    \"guid\": \"AF4C294FC78040A6B1004C8BD93288AB\"\r\n  }\r\n}",
                    "{\r\n  \"axisDefinitionIdentifier\": \"\",\r\n  \"axisDefinition\": {\r\n    \"type\": \"FULL_DIMENSION\",\r\n    \"dimensionIdentifier\": \"_101000000101_\",\r\n    \"guid\": \"67048E2D9F9348759F8307846DA13A8F\"\r\n  }\r\n}",
                    "{\r\n  \"axisDefinitionIdentifier\": \"\",\r\n  \"axisDefinition\": {\r\n    \"type\": \"FULL_DIMENSION\",\r\n    \"dimensionIdentifier\": \"_101000000094_\",\r\n    \"guid\": \"30BFEDCD10614DBDB2C1CECF41FB6B89\"\r\n  }\r\n}"
                },
                PageSelectorListsInfo = pageSelectorLists,
                RowAxisSpecification = "{\r\n  \"axisDefinitionIdentifier\": \"\",\r\n  \"axisDefinition\": {\r\n    \"type\": \"FULL_DIMENSION\",\r\n    \"dimensionIdentifier\": \"_20000000012_\",\r\n    \"guid\": \"450C74EDFB104335AC1BC535DB8288A6\"\r\n  }\r\n}",
                RowLists = rowLists,
                RowTimeIndex = -1,
                TimeGranularity = string.Empty,
                ViewDataValues = new double?[numberOfDataRows + tableListsOnColumns, numberOfDataColumns + tableListsOnRows * 2],
                ViewFormatStrings = new string[numberOfDataRows + tableListsOnColumns, numberOfDataColumns + tableListsOnRows * 2]
            };

            var dataTable = CreateDataTable(viewDataTable, viewDef, allMembers, viewData);

            viewDataTable.DataTable = dataTable;

            return viewDataTable;
        }

        private static DataTable CreateDataTable(ViewDataTable vdt, ViewDefinition viewDef, Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers, IList<CellData> viewData)
        {
            var ds = new DataSet();
            ds.Tables.Add("Preview");
            var dt = ds.Tables[0];
            dt.Rows.Clear();
            dt.Columns.Clear();
            // The order matters: BuildColumnHeader creates every column and the header rows,
            // BuildRowHeader appends the data rows below them, and WriteData and FormatData only
            // index into what those two created.
            BuildColumnHeader(dt, vdt, viewDef, allMembers, viewData);
            BuildRowHeader(dt, vdt, viewDef, allMembers, viewData);
            WriteData(dt, vdt, viewDef, allMembers, viewData);
            FormatData(dt, vdt, viewDef, allMembers, viewData);
            return dt;
        }

        /// <summary>
        /// The data area starts below the column-header rows and after two columns per row list.
        /// The value for cell (i, j) is the CellData whose Index is i times the full column-member
        /// count plus j. The full count is used rather than the capped one, so with 100 column
        /// members, cell (2, 5) reads index 205. When no value is found, the cell keeps DBNull.
        /// </summary>
        private static void WriteData(DataTable dt, ViewDataTable vdt, ViewDefinition viewDef, Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers, IList<CellData> viewData)
        {
            var numberOfDataRows = Math.Min(vdt.NumberOfDataRows, DEF_TABLELIMIT);
            var numberOfDataColumns = Math.Min(vdt.NumberOfDataColumns, DEF_TABLELIMIT);
            var numberOfListsOnColumn = vdt.NumberOfListsOnColumns == 0 ? 1 : vdt.NumberOfListsOnColumns;
            int offset = vdt.NumberOfListsOnRows * 2;
            // With no row lists and a single data row, BuildColumnHeader still creates one
            // id/label column pair, so the data starts at column 2 to line up with it.
            if (vdt.RowLists.Count == 0 && vdt.NumberOfDataRows == 1)
            {
                offset = 2;
            }

            for (var i = 0; i < numberOfDataRows; ++i)
            {
                // Requires numberOfListOnColumn header rows followed by at least numberOfDataRows
                // data rows, or the row indexer throws.
                var row = dt.Rows[numberOfListsOnColumn + i];
                for (var j = 0; j < numberOfDataColumns; ++j)
                {
                    var numberOfColumns = viewDef.Definition.ColumnAxis.DimensionMembersIDs.GetLength(0);
                    numberOfColumns = numberOfColumns == 0 ? 1 : numberOfColumns;
                    var valueIndex = (i * numberOfColumns) + j;
                    var value = viewData.FirstOrDefault(v => v.Index == valueIndex)?.Value;
                    if (value == null)
                    {
                        continue;
                    }
                    row[offset + j] = value;
                }
            }
        }

        /// <summary>
        /// Makes a second pass over the same cells. It fills ViewDataValues and ViewFormatStrings
        /// and replaces the raw values in the DataTable with display text. Each cell's line item is
        /// found from the member ids of its row, its column and the selected pages, and that line
        /// item's format decides how the value is rendered.
        /// </summary>
        private static void FormatData(DataTable dt, ViewDataTable vdt, ViewDefinition viewDef, Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers, IList<CellData> viewData)
        {
            var numberOfDataRows = Math.Min(vdt.NumberOfDataRows, DEF_TABLELIMIT);
            var numberOfDataColumns = Math.Min(vdt.NumberOfDataColumns, DEF_TABLELIMIT);
            var numberOfListsOnColumn = vdt.NumberOfListsOnColumns == 0 ? 1 : vdt.NumberOfListsOnColumns;
            int offset = vdt.NumberOfListsOnRows * 2;
            if(vdt.RowLists.Count == 0 && vdt.NumberOfDataRows == 1)
            {
                offset = 2;
            }
            // Requires an entry whose Dimension is null. Its Members are cast to LineItem, and a
            // member of any other type makes the cast throw InvalidCastException.
            var lineItems = allMembers.Values.FirstOrDefault(x => x.Dimension == null).Members.Cast<LineItem>().ToList();

            // These are the RowLongEntityIds columns created by BuildColumnHeader, which hold each
            // data row's member ids.
            var rowIdColumns = dt.Columns.Cast<DataColumn>().Where(q => q.ColumnName.StartsWith("RowLongEntityIds")).ToList();
            var pageItemsIds = viewDef.Definition.PageAxis?.Pages?.Select(v => v.SelectedDimensionMemberID);
            // Uses the full column-member count so that valueIndex matches the one computed in
            // WriteData.
            var numberOfColumns = viewDef.Definition.ColumnAxis.DimensionMembersIDs.GetLength(0);
            numberOfColumns = numberOfColumns == 0 ? 1 : numberOfColumns;

            for (var i = 0; i < numberOfDataRows; ++i)
            {
                var rowNumber = numberOfListsOnColumn + i;
                var row = dt.Rows[rowNumber];
                for (var j = 0; j < numberOfDataColumns; ++j)
                {
                    var column = dt.Columns[offset + j];
                    var valueIndex = i * numberOfColumns + j;
                    var value = viewData.FirstOrDefault(v => v.Index == valueIndex)?.Value;
                    if (value == null)
                    {
                        continue;
                    }

                    var cellIds = new List<long>();
                    foreach (var idcolumn in rowIdColumns)
                    {
                        var item = row[idcolumn];
                        if (item != null && item != DBNull.Value) { 
                            // Id columns were added without a type, so they hold strings; the long
                            // ids written by BuildRowHeader are stored as text and parsed back
                            // here.
                            cellIds.Add(long.Parse((string)item));
                        }
                    }
                    // Combines row member ids, the column's EntityLongId extended properties and
                    // the selected page members into one set without duplicates.
                    var cellReference = cellIds.Union(column.ExtendedProperties.Keys.Cast<string>().Where(q => q.StartsWith("EntityLongId")).Select((key =>  column.ExtendedProperties[key])).Cast<long>().ToList()).Union(pageItemsIds).ToList();
                    var lineItem = GetLineItem(cellReference.ToList(), lineItems);
                    if (lineItem == null)
                    {
                        continue;
                    }


                    // Any exception while converting or formatting a cell is swallowed, the cell
                    // keeps whatever was written so far, and the loop moves on.
                    try
                    {
                        if (lineItem.Format.DataType == DataType.Number)
                        {
                            var number = Convert.ToDouble(value);
                            vdt.ViewDataValues[rowNumber, offset + j] = number;
                            var formatString = QUATAVIOFormatHelper.GetNumberFormat(lineItem.Format);
                            // A General format is stored as an empty string, so ToString falls
                            // back to its default general formatting for that cell.
                            formatString = formatString == "General" ? string.Empty : formatString;
                            vdt.ViewFormatStrings[rowNumber, offset + j] = formatString;

                            // With ZeroDisplay.Blank, zero is shown as empty text, while
                            // ViewDataValues still holds 0 and the format string is kept.
                            if (number == 0 && lineItem.Format.ZeroDisplay == ZeroDisplay.Blank)
                            {
                                row[offset + j] = string.Empty;
                                continue;
                            }
                            var format = QUATAVIOFormatHelper.GetBasicNumberFormat(lineItem.Format);
                            // The format string gives the pattern, and the object returned by
                            // GetBasicNumberFormat is passed as the IFormatProvider.
                            row[offset + j] = number.ToString(formatString, format);
                        }
                        else if (lineItem.Format.DataType == DataType.Date)
                        {
                            vdt.ViewFormatStrings[rowNumber, offset + j] = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                            // Only string values are parsed, using the current culture; other
                            // types keep their raw value in the row. Text that cannot be parsed
                            // throws into the catch.
                            if (value.GetType().FullName == "System.String")
                            {
                                var date = DateTime.Parse(value as string);
                                row[offset + j] = date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                            }
                        }
                        else if (lineItem.Format.DataType == DataType.Text && lineItem.Format.TextType == TextType.Email)
                        {
                            // Non-string values are left untouched. An empty or whitespace result
                            // also leaves the raw text in place.
                            if (!value.GetType().FullName.Equals("System.String"))
                            {
                                continue;
                            }

                            var formatted = FormatEmailText(value as string);

                            if (string.IsNullOrWhiteSpace(formatted))
                            {
                                continue;
                            }

                            row[offset + j] = formatted;
                        }
                        else if (lineItem.Format.DataType == DataType.Text && lineItem.Format.TextType == TextType.Link)
                        {
                            if (!value.GetType().FullName.Equals("System.String"))
                            {
                                continue;
                            }

                            var formatted = FormatLinkText(value as string);
                            if (!string.IsNullOrWhiteSpace(formatted))
                            {
                                row[offset + j] = formatted;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Applies URL decoding and then HTML decoding, so a plus sign becomes a space and entities
        /// become characters. It then looks for an optional bracketed display name before mailto:.
        /// For example, [Name]mailto:abc gives Name, and mailto:abc gives abc. When there is no
        /// mailto:, the match fails, both groups are empty, and the result is empty.
        /// </summary>
        private static string FormatEmailText(string text)
        {
            var un = System.Net.WebUtility.UrlDecode(text);
            var unhtml = System.Net.WebUtility.HtmlDecode(un);

            var regexEmailString = "\\[*(?<displayName>[^\\[^\\]]*)\\]*?mailto:(?<rest>.*)";

            var match = Regex.Match(unhtml, regexEmailString);
            if (match.Groups.Count == 0)
            {
                return string.Empty;
            }

            var displayName = match.Groups["displayName"].Value;
            var rest = match.Groups["rest"].Value;

            if (!string.IsNullOrWhiteSpace(displayName))
            {
                return displayName;
            }

            if (!string.IsNullOrWhiteSpace(rest))
            {
                return rest;
            }

            return string.Empty;
        }

        /// <summary>
        /// Splitting on both bracket characters makes element 1 the text after the first bracket of
        /// either kind. For example, abc[Label]def gives Label. Text with no bracket gives an empty
        /// result.
        /// </summary>
        private static string FormatLinkText(string text)
        {
            var all = text.Split('[', ']');
            if (all.Length > 1)
            {
                return all[1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first line item, in lineItems order, whose id is in cellReference, or null
        /// when none matches. The order of cellReference has no effect on the choice.
        /// </summary>
        private static LineItem GetLineItem(List<long> cellReference, List<LineItem> lineItems)
        {
            var item = lineItems.Find(x => cellReference.Contains(x.ID));
            return item;
        }

        /// <summary>
        /// Appends one row per data row (capped at 75) after the column-header rows. Member id j
        /// goes to column 2j, and its Label (or Name when Label is null) goes to column 2j+1.
        /// DimensionMembersIDs[i] holds one member id per row list. When the row axis has no member
        /// tuples, each row gets the fixed id 20000000000 and an empty label, with a warning if row
        /// lists are declared anyway.
        /// </summary>
        private static void BuildRowHeader(DataTable dt, ViewDataTable vdt, ViewDefinition viewDef, Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers, IList<CellData> viewData)
        {
            var numberOfDataRows = Math.Min(vdt.NumberOfDataRows, DEF_TABLELIMIT);
            var numberOfListOnRows = vdt.NumberOfListsOnRows;

            // Flattens all members into an id lookup. ToDictionary throws on an id that occurs
            // twice, and a row id missing from the lookup throws KeyNotFoundException at the
            // indexer.
            var dimensionMembersDict = allMembers
                .SelectMany((KeyValuePair<long, (Dimension Dimension, List<IDimensionMetaData> Members)> x) => (IEnumerable<IDimensionMetaData>)x.Value.Members)
                .ToDictionary((IDimensionMetaData m) => (long)m.ID, (IDimensionMetaData m) => m);

            for (int i = 0; i < numberOfDataRows; i++)
            {
                var row = dt.NewRow();
                if (viewDef.Definition.RowAxis.DimensionMembersIDs.GetLength(0) == 0 && numberOfListOnRows == 0)
                {
                    row[0] = 20000000000L;
                    row[1] = string.Empty;
                }
                else if (viewDef.Definition.RowAxis.DimensionMembersIDs.GetLength(0) == 0 && numberOfListOnRows != 0)
                {
                    _log.Warn("BuildRowHeader: Row Label to ID mismatch");
                    row[0] = 20000000000L;
                    row[1] = string.Empty;
                }
                else
                {
                    var entityIds = viewDef.Definition.RowAxis.DimensionMembersIDs[i];
                    for (int j = 0; j < numberOfListOnRows; j++)
                    {
                        var dimensionMember = dimensionMembersDict[entityIds[j]];
                        row[j * 2] = dimensionMember.ID;
                        row[j * 2 + 1] = dimensionMember.Label ?? dimensionMember.Name;
                    }
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Creates every column and the header rows. Each row list adds a RowLongEntityIds-i column
        /// and a label column named i+1 that carries EntityLongId-i set to the list's dimension id.
        /// Data columns follow with names continuing the sequence. For example, 2 row lists and 3
        /// data columns give RowLongEntityIds-0, 1, RowLongEntityIds-1, 2, 3, 4, 5.
        /// </summary>
        private static void BuildColumnHeader(DataTable dt, ViewDataTable vdt, ViewDefinition viewDef, Dictionary<long, (Dimension Dimension, List<IDimensionMetaData> Members)> allMembers, IList<CellData> viewData)
        {
            var numberOfListOnRows = vdt.RowLists.Count;
            var rowListsIds = vdt.RowLists.Keys.ToArray();
            // This matches the single-row case in WriteData and FormatData, so all three agree
            // that the data starts at column 2.
            if (numberOfListOnRows == 0 && vdt.NumberOfDataRows == 1)
            {
                numberOfListOnRows = 1;
            }

            for (int i = 0; i < numberOfListOnRows; i++)
            {
                dt.Columns.Add($"RowLongEntityIds-{i}");
                var numbersColumn =new DataColumn((i + 1).ToString());
                // Without row lists, the one pair created above carries the fixed id instead of a
                // dimension id.
                var rowId = rowListsIds.Length == 0 ? 20000000000L : rowListsIds[i];
                numbersColumn.ExtendedProperties.Add($"EntityLongId-{i}", rowId);
                dt.Columns.Add(numbersColumn);
            }

            var numberOfDataColumns = vdt.NumberOfDataColumns == 0 ? 1 : vdt.NumberOfDataColumns;

            for (int i = 0; i < numberOfDataColumns; i++)
            {
                dt.Columns.Add((i + 1 + numberOfListOnRows).ToString());
            }

            var dimensionMembersDict = allMembers
               .SelectMany((KeyValuePair<long, (Dimension Dimension, List<IDimensionMetaData> Members)> x) => (IEnumerable<IDimensionMetaData>)x.Value.Members)
               .ToDictionary((IDimensionMetaData m) => m.ID, (IDimensionMetaData m) => m);

            var numberOfListsOnColumn = vdt.NumberOfListsOnColumns;
            numberOfListsOnColumn = numberOfListsOnColumn == 0 ? 1 : numberOfListsOnColumn;

            // Adds one header row per column list. Each id slot 2j receives the id of the i-th
            // column list as text, the same value for every j. Each data column's cell receives
            // the label of member i of that column's tuple, and the column records the member id
            // under EntityLongId-j-i, which FormatData collects by prefix.
            for (int i = 0; i < numberOfListsOnColumn; i++)
            {
                var row = dt.NewRow();

                for (int j = 0; j < numberOfListOnRows; j++)
                {
                    if (vdt.ColumnLists.Count > 0)
                    {
                        row[j * 2] = vdt.ColumnLists.Keys.ToList()[i].ToString();
                    }
                    else
                    {
                        row[j * 2] = "20000000000";
                    }

                }

                for (int j = 0; j < vdt.NumberOfDataColumns; j++)
                {
                    var columnID = $"EntityLongId-{j}-{i}";
                    // With no column member tuples, only the first data column gets an empty
                    // header and the fixed id, and then the loop stops.
                    if (viewDef.Definition.ColumnAxis.DimensionMembersIDs.GetLength(0) == 0)
                    {
                        row[(numberOfListOnRows * 2) + j] = string.Empty;
                        dt.Columns[j + (numberOfListOnRows * 2)].ExtendedProperties.Add(columnID, 20000000000L);
                        break;
                    }

                    // DimensionMembersIDs[j] is the tuple for data column j, and element i is its
                    // member on column list i; an id missing from the lookup throws
                    // KeyNotFoundException.
                    var entityId = viewDef.Definition.ColumnAxis.DimensionMembersIDs[j][i];
                    var dimensionMember = dimensionMembersDict[entityId];

                    row[(numberOfListOnRows * 2) + j] = dimensionMember.Label ?? dimensionMember.Name;
                    dt.Columns[j + (numberOfListOnRows * 2)].ExtendedProperties.Add(columnID, dimensionMember.ID);
                }

                dt.Rows.Add(row);
            }
        }
    }
}
