/*
 * Drives the import path in two ways. QueryDataWritesServerCellsIntoTheSheet signs in to an
 * in-process server through the Ninject kernel and points ExcelDna at a new ApplicationClass with
 * one workbook. It then sets up a connection through the global Store, builds the query data and
 * reads the resulting worksheet. The other tests call RangesDetection directly on 1-based object
 * grids shaped like Excel's Value2 arrays. In those grids each label cell holds a CHOOSE formula
 * of member ID and name, and the tests check which rectangular ranges come back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Middlewares.GridMiddleware;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Properties;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using Xunit;

namespace Dorrilia.Redux.Tests
{
    /// <summary>Dorrilia.Addins.Excel's import chain against the stand-in server, writing into the in-memory Excel.</summary>
    public class ImportTests
    {
        const long Region = 101000000001, Time = 190000000001, Revenue = 102000000001;
        /// <summary>
        /// These are the same workspace and model as in QuatavioRepositoryTests, written with
        /// hyphens.
        /// </summary>
        static readonly Guid Ws = new Guid("a1b2c3d4-e5f6-0718-293a-4b5c6d7e8f90"), Md = new Guid("c0ffee00-1122-3344-5566-778899aabbcc");

        /// <summary>
        /// Only the Id of each member is set.
        /// </summary>
        static List<DimensionMember> Members(params long[] ids) => ids.Select(id => new DimensionMember { Id = id }).ToList();

        [Fact]
        public void QueryDataWritesServerCellsIntoTheSheet()
        {
            var server = new QuatavioServer.Server();
            var uri = server.Start(0).ToString();
            // The workspace's data center points back at this same server, so workspace-level
            // calls also reach it.
            server.Data.Workspaces[0].DataCenterInfo["serviceBaseUrl"] = uri;
            // Both the API and the authentication settings are pointed at the local server before
            // the sign-in that uses them.
            AddinSettings.Default.APIURL = AddinSettings.Default.AUTHENTICATION_API_SERVER = uri;
            Assert.True(Store.NinjectKernel.Get<AuthenticatingQuatavioServiceClient>().Login("ada@example.test", "ada-pass-1").Result);
            var app = new ApplicationClass();
            app.Workbooks.Add();
            ExcelDnaUtil.Application = app;
            // Gives the wizard state a fresh token source for the calls that follow.
            Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

            // Region and the line-item dimension are on rows, Time is on columns, and there are no
            // pages. Two regions, one line item and two months are selected, starting at the
            // sheet's starting cell.
            var connection = new ConnectionModel("c1", "Revenue", Ws, Md, Revenue,
                new List<Dimension> { new Dimension(Region, "Region") { Type = "LIST" }, new Dimension(Revenue, "LINEITEM") { Type = "LINEITEM" } },
                new List<Dimension> { new Dimension(Time, "Time") { Type = "TIME" } }, new List<Dimension>(),
                selectedMembersByDimensionId: new Dictionary<long, List<DimensionMember>> {
                    [Region] = Members(101000000011, 101000000012), [Revenue] = Members(103000000002), [Time] = Members(190000000102, 190000000103) },
                selectedPagesMemberByDimensionId: new Dictionary<long, DimensionMember>(), startingCell: SheetManager.StartingCell());
            Store.Instance.Dispatch(new CreateConnectionAction(connection));
            Store.Instance.Dispatch(ConnectionActions.SelectConnection("c1"));
            // Sets ModulePermission on the connection state, which the next line checks.
            ModuleActions.CheckModuleAccess(connection);
            Assert.True(Store.Instance.GetState().Connection.ModulePermission);
            Store.Instance.Dispatch(SynchronizeActions.SynchronizeStart(false));

            // The sheet name passed here is the one the assertions later look up.
            ImportActions.BuildQueryData(Store.Instance.GetState().Connection.GetSelectedConnection(), "Revenue", true);
            Store.Instance.Dispatch(new QueryResultProcessingEndAction("Revenue"));

            // Title rows, the column labels on row 3 right of the two row-label columns, then Price by region and month.
            var sheet = (Worksheet)app.ActiveWorkbook.Sheets["Revenue"];
            // Rows 4 and 5 hold the two regions, so A5 is the second region selected. CHOOSE(2, …)
            // displays the name and keeps the ID as the first option.
            Assert.Equal("=CHOOSE(2, \"101000000012\", \"South\")", sheet.Range["A5"].Formula);
            Assert.Equal("=CHOOSE(2, \"190000000103\", \"Feb 24\")", sheet.Range["D3"].Formula);
            // Value2 of C4:D5 is a 2 × 2 array, and Cast enumerates it row by row: the first
            // region for both months, then the second region for both months.
            Assert.Equal(new object[] { 9.5, 9.5, 9.0, 9.0 }, ((object[,])sheet.Range["C4", "D5"].Value2).Cast<object>());
            server.Stop();
        }
    
        /// <summary>
        /// Builds the same label formula the import writes into the sheet.
        /// </summary>
        static string Label(long id, string name) => $"=CHOOSE(2, \"{id}\", \"{name}\")";
        static MemberHashedValuesEnumerable Labels(params long[] ids) => new MemberHashedValuesEnumerable(Members(ids));

        [Fact]
        public void ConflictRangesTakeTheServerValuesOfKnownCellsOnly()
        {
            var jan = Label(190000000102, "Jan 24"); var feb = Label(190000000103, "Feb 24"); var price = Label(103000000002, "Price");
            // CreateInstance with lower bounds of 1 gives a 1-based 3 × 4 grid, as Excel returns.
            // Row 1 holds the month labels in columns 3 and 4. Rows 2 and 3 hold the region and
            // line-item labels in columns 1 and 2, with values in columns 3 and 4.
            var grid = (object[,])Array.CreateInstance(typeof(object), new[] { 3, 4 }, new[] { 1, 1 });
            grid[1, 3] = jan; grid[1, 4] = feb;
            grid[2, 1] = Label(101000000011, "North"); grid[2, 2] = price; grid[2, 3] = 1.0; grid[2, 4] = 2.0;
            grid[3, 1] = Label(101000000012, "South"); grid[3, 2] = price; grid[3, 3] = 3.0; grid[3, 4] = 4.0;
            var north = Labels(101000000011, 103000000002); var south = Labels(101000000012, 103000000002);
            var none = new List<MemberHashedValuesEnumerable>();
            // South is listed as a deleted row, so only North's cells can conflict.
            var worker = new ConnectionWorker { NewRowLabels = none, NewColumnLabels = none, DeletedColumnLabels = none, DeletedRowLabels = new List<MemberHashedValuesEnumerable> { south } };
            // The server values are indexed by row-member and column-member position.
            var api = new[,] { { new CellProperty(9.5), new CellProperty(9.75) }, { new CellProperty(9.0), new CellProperty(9.25) } };

            // The 2 and 1 equal the grid's number of label columns and label rows.
            var ranges = RangesDetection.GetConflictRanges(grid, new List<MemberHashedValuesEnumerable> { north, south }, 2,
                new List<MemberHashedValuesEnumerable> { Labels(190000000102), Labels(190000000103) }, 1, worker, api, CancellationToken.None);

            var range = Assert.Single(ranges);
            // North's row is grid row 2, spanning value columns 3 and 4.
            Assert.Equal((2, 3, 2, 4), (range.RangeStart.Row, range.RangeStart.Column, range.RangeEnd.Row, range.RangeEnd.Column));
            // The range carries the server values (row 0 of the server array), not the sheet's 1.0
            // and 2.0.
            Assert.Equal(new object[,] { { 9.5, 9.75 } }, range.Value);
        }

        [Fact]
        public void ValueRangesStayRectangularAroundAnExcludedCell()
        {
            var grid = (object[,])Array.CreateInstance(typeof(object), new[] { 3, 4 }, new[] { 1, 1 });
            grid[1, 3] = Label(190000000102, "Jan 24"); grid[1, 4] = Label(190000000103, "Feb 24");
            grid[2, 1] = Label(101000000011, "North"); grid[2, 2] = Label(103000000002, "Price");
            grid[3, 1] = Label(101000000012, "South"); grid[3, 2] = Label(103000000002, "Price");
            var api = new[,] { { new CellProperty(9.5), new CellProperty(9.75) }, { new CellProperty(9.0), new CellProperty(9.25) } };

            // South's Feb cell (row 3, column 4) is left out, so South's row is shorter than North's.
            var ranges = RangesDetection.GetValueRanges(grid, null,
                new List<MemberHashedValuesEnumerable> { Labels(101000000011, 103000000002), Labels(101000000012, 103000000002) }, 2,
                new List<MemberHashedValuesEnumerable> { Labels(190000000102), Labels(190000000103) }, 1, api,
                new ConcurrentDictionary<MemberHashedValuesEnumerable, int>(), new ConcurrentDictionary<MemberHashedValuesEnumerable, int>(), CancellationToken.None,
                new List<RangeProperty> { new RangeProperty(new Cell(3, 4), new Cell(3, 4)) });

            // North gives one full range. South, missing column 4, gives a separate single-cell
            // range rather than a ragged one.
            Assert.Equal(new[] { (2, 3, 2, 4), (3, 3, 3, 3) }, ranges.Select(r => (r.RangeStart.Row, r.RangeStart.Column, r.RangeEnd.Row, r.RangeEnd.Column)));
            Assert.Equal(new object[,] { { 9.5, 9.75 } }, ranges[0].Value);
            Assert.Equal(new object[,] { { 9.0 } }, ranges[1].Value);
        }

        /// <summary>
        /// This overload takes DimensionMember objects. The long[] overload above is picked when
        /// IDs are passed instead.
        /// </summary>
        static MemberHashedValuesEnumerable Members(params DimensionMember[] members) => new MemberHashedValuesEnumerable(members.ToList());

        [Fact]
        public void AggregateAndIndentRangesCoverOnlyTheirDimensionsLabels()
        {
            // North and Jan are leaves. Q1 and Q2 are not leaves and sit at depth 1, while Jan is
            // at depth 2.
            DimensionMember north = new DimensionMember { Id = 101000000011, Leaf = true }, q1 = new DimensionMember { Id = 190000000101, Depth = 1 };
            DimensionMember jan = new DimensionMember { Id = 190000000102, Leaf = true, Depth = 2 }, q2 = new DimensionMember { Id = 190000000104, Depth = 1 };
            // Rows: North by Q1 and North by Jan; Time is the second row dimension.
            var rows = (object[,])Array.CreateInstance(typeof(object), new[] { 2, 2 }, new[] { 1, 1 });
            rows[1, 1] = rows[2, 1] = Label(north.Id, "North"); rows[1, 2] = Label(q1.Id, "Q1 24"); rows[2, 2] = Label(jan.Id, "Jan 24");
            var rowMembers = new List<MemberHashedValuesEnumerable> { Members(north, q1), Members(north, jan) };

            // Only row 1's Time label (Q1) is an aggregate. Row 2's Jan is a leaf, and the North
            // labels in column 1 are not counted.
            var aggregate = Assert.Single(RangesDetection.GetRowDimensionAggregateRanges(rows, rowMembers, 2, 1, CancellationToken.None));
            Assert.Equal((1, 2, 1, 2), (aggregate.RangeStart.Row, aggregate.RangeStart.Column, aggregate.RangeEnd.Row, aggregate.RangeEnd.Column));
            var indents = RangesDetection.GetRowDimensionHierachyIndentRanges(rows, rowMembers, 2, 1, CancellationToken.None);
            // Each Time label is indented by its member's depth: Q1 at 1 and Jan at 2.
            Assert.Equal(new[] { (1, 2, 1, 2, 1), (2, 2, 2, 2, 2) }, indents.Select(r => (r.RangeStart.Row, r.RangeStart.Column, r.RangeEnd.Row, r.RangeEnd.Column, r.IndentLevel)));

            // Columns: Q1 24, Q2 24 (both aggregates), then Jan 24: one block over the first two columns.
            var columns = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 3 }, new[] { 1, 1 });
            columns[1, 1] = Label(q1.Id, "Q1 24"); columns[1, 2] = Label(q2.Id, "Q2 24"); columns[1, 3] = Label(jan.Id, "Jan 24");
            // The adjacent aggregates Q1 and Q2 merge into one block. The leaf Jan is left out.
            var block = Assert.Single(RangesDetection.GetColumnDimensionAggregateRanges(columns,
                new List<MemberHashedValuesEnumerable> { Members(q1), Members(q2), Members(jan) }, 1, 0, CancellationToken.None));
            Assert.Equal((1, 1, 1, 2), (block.RangeStart.Row, block.RangeStart.Column, block.RangeEnd.Row, block.RangeEnd.Column));
        }
    }
}
