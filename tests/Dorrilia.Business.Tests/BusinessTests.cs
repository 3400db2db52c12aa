/*
 * Tests the add-in's workbook and grid code through a Ninject kernel built from the Excel, core
 * and connection modules over one shared in-memory Excel application. Logging and scheduling are
 * rebound to a plain logging factory and a scheduler that runs work at once on the calling thread,
 * so the async calls finish without a message loop. Each test builds a fresh kernel and adds its
 * own workbook, then checks a settings round trip, a legacy upgrade, a grid index mapping and a
 * number format conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces.Legacy;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet.Excel;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Classes.Legacy;
using Dorrilia.Integrations.Connection.Classes.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Xunit;

namespace Dorrilia.Business.Tests
{
    public class BusinessTests
    {
        private class Logging<T> : ILoggingFactory<T>
        {
            public ILoggingProxy Create() => new LoggingProxy<T>(new ProcessLogGenerator());
            public ILoggingProxy Create<TOther>() => new LoggingProxy<TOther>(new ProcessLogGenerator());
        }

        /// <summary>
        /// Runs all scheduled work on the caller's thread through Rx's immediate scheduler; because
        /// InvokeAsync calls the delegate before returning, an exception from it is thrown directly
        /// instead of coming back in a faulted task.
        /// </summary>
        private class InlineTaskScheduler : LocalScheduler, ITaskScheduler
        {
            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => Scheduler.Immediate.Schedule(state, dueTime, action);
            public Task InvokeAsync(Action action) { action(); return Task.CompletedTask; }
            public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());
        }

        // The kernel modules the add-in loads for workbooks, over the in-memory Excel.
        private static readonly ApplicationClass App = new ApplicationClass();

        private static IKernel Kernel()
        {
            // Assigned before the kernel is built so that anything resolved from it that reads
            // ExcelDnaUtil.Application gets the shared in-memory instance.
            ExcelDnaUtil.Application = App;
            var kernel = new StandardKernel(new ExcelModule(), new CoreLibModule(), new ConnectionModule());
            kernel.Bind(typeof(ILoggingFactory<>)).To(typeof(Logging<>));
            kernel.Bind<ITaskScheduler>().To<InlineTaskScheduler>();
            return kernel;
        }

        [Fact]
        public async Task ConnectedWorkbookIsSavedIntoTheWorkbookAndReadBack()
        {
            var kernel = Kernel();
            var book = App.Workbooks.Add().Name;
            var group = Guid.NewGuid();
            // Writes settings and one sync group into the new workbook; the deserializer below
            // must give back the same values.
            Assert.True(await kernel.Get<IConnectedWorkbookSerializer_V1_0>().SerializeAsync(new ConnectedWorkbook_V1_0
            {
                WorkbookSettings = new WorkbookSettings_V1_0 { PreserveExcelFormulas = true, InsertNewMembersOnRefresh = true },
                GroupedConnections = new[] { new MultiSheetGrouping_V1_0 { Id = group, IsSync = true } }
            }, book));

            Assert.True((await kernel.Get<IConnectedWorkbookDeserializer_V1_0>().TryDeserializeAsync(book)).TryGetValue(out var read));
            Assert.True(read.WorkbookSettings.PreserveExcelFormulas && read.WorkbookSettings.InsertNewMembersOnRefresh);
            // ApplyDorriliaStyling was never set, so it reads back as its default.
            Assert.False(read.WorkbookSettings.ApplyDorriliaStyling);
            Assert.Equal(group, read.GroupedConnections.Single(g => g.IsSync).Id);
            // The version is stored as JSON, so the stored text includes its quote marks.
            Assert.Equal("\"1.0.0.0\"", (await kernel.Get<IWorkbookPropertyRepository<object>>().TryReadPropertyAsync(book, "WorkbookVersion")).Value);

            // A property that grows past one part's 255 characters reads back whole, not as its old short value.
            var properties = kernel.Get<IWorkbookPropertyRepository<object>>();
            // Ten quoted GUIDs of 38 characters each, 9 commas and 2 brackets make 391 characters,
            // past the 255 of one part.
            var longGroups = "[" + string.Join(",", Enumerable.Repeat("\"" + group + "\"", 10)) + "]";
            // A short value is written first so the long write updates an existing property rather
            // than creating one.
            await properties.CreateOrUpdatePropertyAsync(book, "DorriliaConnectionGroups", "[]");
            await properties.CreateOrUpdatePropertyAsync(book, "DorriliaConnectionGroups", longGroups);
            Assert.Equal(longGroups, (await properties.TryReadPropertyAsync(book, "DorriliaConnectionGroups")).Value);

            // A worksheet saved with no connections reads back with none.
            Assert.Null(kernel.Get<IConnectedWorksheetFactory_V1_0>().Create(new ConnectedWorksheet_V1_0(), 1, "Sheet1").Connections);
        }

        [Fact]
        public async Task LegacyConnectedWorkbookIsUpgradedToV1_0()
        {
            var kernel = Kernel();
            var properties = kernel.Get<IWorkbookPropertyRepository<object>>();
            var book = App.Workbooks.Add().Name;
            var group = Guid.NewGuid();
            // The legacy settings and groups are written as raw JSON properties, the form the
            // legacy deserializer reads.
            await properties.CreateOrUpdatePropertyAsync(book, "DorriliaSettings", "{\"PreserveExcelFormatting\":true,\"DisplayConnectionDetails\":true}");
            await properties.CreateOrUpdatePropertyAsync(book, "DorriliaConnectionGroups", "[{\"Id\":\"" + group + "\",\"Name\":\"G\",\"IsSync\":true}]");

            Assert.True((await kernel.Get<IConnectedWorkbookDeserializer_Legacy>().TryDeserializeAsync(book)).TryGetValue(out var legacy));
            // The upgrade writes the v1.0 form back into the workbook, which the v1.0 deserializer
            // then reads.
            Assert.True(kernel.Get<IConnectedWorkbookUpgrader_V1_0>().TryUpgrade(legacy, book, out _));

            Assert.True((await kernel.Get<IConnectedWorkbookDeserializer_V1_0>().TryDeserializeAsync(book)).TryGetValue(out var upgraded));
            Assert.True(upgraded.WorkbookSettings.PreserveExcelFormatting && upgraded.WorkbookSettings.DisplayConnectionDetails);
            // The legacy settings have no formulas flag, so it stays false after the upgrade.
            Assert.False(upgraded.WorkbookSettings.PreserveExcelFormulas);
            Assert.Equal(group, upgraded.GroupedConnections.Single(g => g.IsSync).Id);
            Assert.True((await properties.TryReadPropertyAsync(book, "WorkbookVersion")).Success);
        }

        [Fact]
        public void QuatavioCellIndexMapsToItsRowAndColumnMembers()
        {
            // Two rows (members 1, 2) by three columns (10, 11, 12): Quatavio index 4 is row 1, column 1.
            var shape = new TreeMapGridShape<long>(new[] { new[] { 1L }, new[] { 2L } }, new[] { new[] { 10L }, new[] { 11L }, new[] { 12L } }, 0L);

            // With three columns, index 4 is 1 × 3 + 1, giving row member 2 and column member 11;
            // the result is sorted because its order is not asserted.
            Assert.Equal(new[] { 2L, 11L }, shape.GetMetaDataFromQuatavioIndex(4).OrderBy(x => x));

            // A row count past the row label sets leaves the rows beyond them without row labels.
            var counted = new TreeMapGridShape<long>(new[] { new[] { 1L } }, new[] { new[] { 10L } }, 0L, rowDimensionCount: 2);
            // Only column member 10 comes back for this cell, so each pair's Item1 is compared.
            Assert.Equal(new[] { 10L }, counted.GetMetaData(new Dorrilia.CoreLib.Maths2d.ImmutableVector(0, 1)).Select(x => x.Item1));
        }

        [Fact]
        public void LineItemNumberFormatBecomesExcelFormat()
        {
            // Euro shown as symbol, 2 decimals, grouped thousands, negatives in parentheses.
            var format = new Plugins.Data.Models.LineItemFormat
            {
                DataType = DataType.Number, DecimalPlaces = 2, ThousandsMarker = ThousandsMarker.Comma, NumberType = NumberType.Currency,
                CurrencyCode = CurrencyCode.EUR, NumberDisplayType = DisplayType.CurrencySymbol, NegativeMarker = NegativeMarker.Parentheses
            };

            // The section before the semicolon formats positives and the one after formats
            // negatives, wrapped in parentheses as NegativeMarker asks.
            Assert.Equal("€ #,##0.00;(€ #,##0.00)", Plugins.Business.Extensions.ToExcelFormat(format));
        }
    }
}
