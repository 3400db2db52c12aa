/*
 * Tests the Excel spreadsheet layer inside one in-memory Excel application shared by the whole
 * class. The checks cover converting cell values for the server, observing changes on a single
 * worksheet, and storing a long workbook property through the repository resolved from the Excel
 * and core modules. InlineTaskScheduler runs scheduled and invoked work on the calling thread, so
 * repository calls finish before they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet.Excel;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Excel.ExcelDna;
using Dorrilia.Spreadsheet.Repository;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using LoggingProxy = Dorrilia.Plugins.Logging.LoggingProxy.Classes.LoggingProxy;

namespace Dorrilia.Spreadsheet.Excel.Tests
{
    public class TestLoggingFactory<T> : ILoggingFactory<T>
    {
        public ILoggingProxy Create() => new LoggingProxy(new ProcessLogGenerator(), typeof(T));
        public ILoggingProxy Create<T2>() => new LoggingProxy(new ProcessLogGenerator(), typeof(T2));
    }

    /// <summary>
    /// Schedule hands work to Scheduler.Immediate, which runs it on the current thread. InvokeAsync
    /// runs the delegate at once and returns a completed task, so exceptions are thrown directly to
    /// the caller.
    /// </summary>
    public class InlineTaskScheduler : LocalScheduler, ITaskScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => Scheduler.Immediate.Schedule(state, dueTime, action);
        public Task InvokeAsync(Action action) { action(); return Task.CompletedTask; }
        public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());
    }

    // One in-memory Excel for the whole class: ExcelConnection keeps the application it finds first.
    public class SpreadsheetExcelTests
    {
        /// <summary>
        /// The static initialiser runs CreateApplication once for the class, before any test uses
        /// ExcelConnection.
        /// </summary>
        private static readonly ApplicationClass App = CreateApplication();

        private static ApplicationClass CreateApplication()
        {
            var application = new ApplicationClass();
            // Registers this application with ExcelDna, so code asking ExcelDnaUtil for the
            // application gets this instance.
            ExcelDnaUtil.Application = application;
            application.Workbooks.Add();
            return application;
        }

        [Fact]
        public void CellValuesAreConvertedForTheServer()
        {
            // The time of day is dropped and only the date is sent.
            Assert.Equal("2024-03-05", CellToQUATAVIOValueConverter.Convert((byte)CellType.DateTime, new DateTime(2024, 3, 5, 13, 0, 0)));
            Assert.Equal(true, CellToQUATAVIOValueConverter.Convert((byte)CellType.Boolean, "True"));
            Assert.Equal(2.5, CellToQUATAVIOValueConverter.Convert((byte)CellType.Number, 2.5));
            Assert.Equal("42", CellToQUATAVIOValueConverter.Convert((byte)CellType.Text, 42));
            // "Q3 2024" is reordered to "2024Q3".
            Assert.Equal("2024Q3", CellToQUATAVIOValueConverter.Convert((byte)CellType.PeriodQuarter, "Q3 2024"));
            // Cells the add-in wrote without an address: =HYPERLINK("", "name").
            Assert.Equal("[Bob]", CellToQUATAVIOValueConverter.Convert((byte)CellType.Email, "=HYPERLINK(\"\", \"Bob\")"));
            Assert.Equal("Bob", CellToQUATAVIOValueConverter.Convert((byte)CellType.Link, "=HYPERLINK(\"\", \"Bob\")"));
            // Assert.Throws matches the exact type, so a formula cell must raise a plain
            // Exception.
            Assert.Throws<Exception>(() => CellToQUATAVIOValueConverter.Convert((byte)CellType.Formula, "=A1"));
        }

        [Fact]
        public void ChangesOfOneSheetAreObserved()
        {
            var workbook = App.Workbooks.Add();
            // Taken before Sheets.Add, because the newly added sheet becomes the active one.
            var watched = (Worksheet)workbook.ActiveSheet;
            var other = (Worksheet)workbook.Sheets.Add();
            var changes = new List<ImmutableVector>();

            // Observation is filtered by sheet name, and disposing both usings ends it.
            using (var observer = ExcelConnection.Instance.SubscribeToSheetChanges(watched.Name))
            using (observer.Subscribe(changes.Add))
            {
                // Row 2, column 3 appears below as ImmutableVector(3, 2), with the column first.
                watched.Cells[2, 3].Value = 5.0;
                other.Cells[1, 1].Value = 1.0;
            }
            // This change comes after disposal, and the one on "other" is a different sheet, so
            // only one change is recorded.
            watched.Cells[4, 4].Value = 7.0;

            Assert.Equal(new[] { new ImmutableVector(3, 2) }, changes);
        }

        [Fact]
        public async Task WorkbookPropertyLongerThan255CharactersRoundTrips()
        {
            var kernel = new StandardKernel(new ExcelModule(), new CoreLibModule());
            kernel.Bind(typeof(ILoggingFactory<>)).To(typeof(TestLoggingFactory<>));
            kernel.Bind<ITaskScheduler>().To<InlineTaskScheduler>();
            var repository = kernel.Get<IWorkbookPropertyRepository<object>>();
            var workbook = App.Workbooks.Add();
            // Ten digits repeated 60 times give a 600-character value.
            var value = string.Concat(Enumerable.Repeat("0123456789", 60));

            Assert.True(await repository.CreateOrUpdatePropertyAsync(workbook.Name, "Connections", value));
            var read = await repository.TryReadPropertyAsync(workbook.Name, "Connections");

            Assert.True(read.Success);
            Assert.Equal(value, read.Value);
            // 600 characters need at least three pieces of 255 or fewer, hence three parts.
            Assert.Equal(3, Convert.ToInt32(workbook.CustomDocumentProperties["Connections.Count"].Value));
            // Deleting only the count property is enough to make the whole "Connections" value
            // unreadable.
            Assert.True(await repository.TryDeletePropertyAsync(workbook.Name, "Connections.Count"));
            Assert.False((await repository.TryReadPropertyAsync(workbook.Name, "Connections")).Success);
        }
    }
}
