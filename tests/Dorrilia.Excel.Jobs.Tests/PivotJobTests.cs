using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Pivot & filter below its window (AppController.PivotAndFilterAsync; its dialog RefreshPivotProgressViewModel builds a WPF window).</summary>
    [Collection("excel")]
    public class PivotJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;

        public PivotJobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>PivotAndFilterAsync up to its dialog: its own GetActionData and SyncViewHeaders (AppController, private; an AppController
        /// with only its kernel facade, as its ctor can't run under Mono), then the dialog's view model and its pivot surface.</summary>
        private async Task<(ImmutableVector Start, RefreshPivotProgressViewModel Dialog)> OpenDialog(ISheet sheet, DorriliaConnection connection, bool sync = true)
        {
            var facade = Kernel.Get<IKernelFacade>();
            var start = await ConnectionHelper.DetermineStartingCellFromHeaders(connection, sheet, Kernel.Get<IExcelConnection>(), facade.NamedRangeRepository);
            var controller = Controller(Kernel, "_kernelFacade");
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            Assert.True(await (Task<bool>)typeof(AppController).GetMethod("GetActionData", flags)
                .Invoke(controller, new object[] { connection, "Pivot", facade.CellFactory, facade.CellRepository, sync }));
            await (Task)typeof(AppController).GetMethod("SyncViewHeaders", flags).Invoke(controller, new object[] { connection, start, facade.CellRepository });
            var s = Kernel.Get<IApplicationSettings>().WorkbookSettings;
            var dialog = new RefreshPivotProgressViewModel(sheet, connection, start, true, s.UseDefaultModuleFilterSwitches, s.GroupByCode, s.GroupByListName,
                s.GroupByModuleName, s.GroupByDimensionName, s.SuppressZeroes, s.IgnoreDimensionOrder, s.AscendingOrder, s.EnableColorCoding, s.IdAndNameSelected,
                s.TreatBlankSortCellsAsZero, s.PushChangesToDorrilia, s.ClearCellBackground, s.ValidateDisabledCells, s.UseKeyColumnDataFormat, s.AggregateDuplicates,
                (d, r, c) => Task.FromResult(true), facade, Kernel.Get<IExcelConnection>(), Kernel.Get<IReactiveMessageQueue>(), Kernel.Get<IConnectedWorkbooksRepository>(),
                Kernel.Get<IConnectedWorksheetRepository>(), Kernel.Get<IWorkspaceAccessProvider>(), null, facade.ConnectionGroupTracker);
            dialog.InitializeWebBrowser(null, null, null);
            return (start, dialog);
        }

        /// <summary>In the dialog the user unticks every Region member (OK refused), ticks them again but South, moves Region from rows to columns and
        /// Line Items to rows. From the ribbon the connection is synced with the model first; from the refresh dialog's Pivot it is taken as refreshed.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task PivotMovesRegionToColumnsWithoutTheUntickedMember(bool sync)
        {
            var (sheet, connection) = await CreateConnection(Kernel, "Mar 24");
            var facade = Kernel.Get<IKernelFacade>();
            var excel = Kernel.Get<IExcelConnection>();
            using (await excel.WithActiveWorkbook())
            {
                var (start, dialog) = await OpenDialog(sheet, connection, sync);
                var pivot = dialog.Pivot;
                var region = pivot.Rows.Single();
                region.SelectAllCommand.Execute(null); // every member was ticked: select all unticks them
                Assert.False(dialog.Confirm()); // OK refused
                Assert.Equal(UIStrings.PivotFilterDlg_RowsMustHaveOneDim, pivot.ValidationMessage);
                region.SelectAllCommand.Execute(null);
                region.Filter = "South"; // searched and unticked
                region.SelectAllCommand.Execute(null);
                pivot.MoveToColumnsCommand.Execute(region);
                pivot.MoveToRowsCommand.Execute(pivot.Columns.First()); // Line Items
                Assert.True(dialog.Confirm(), pivot.ValidationMessage);
                var pivoted = dialog.Connection;
                Assert.True(pivoted.CheckIfPivotIsRequired(out _));
                facade.ConnectionGroupTracker.AddOrUpdate(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), pivoted);
                var write = new CreateProgressViewModel(sheet, pivoted, start, ProgressType.Pivot, Kernel.Get<IApplicationSettings>().WorkbookSettings,
                    (d, r, c) => Task.FromResult(true), 1000, facade, excel, Kernel.Get<IReactiveMessageQueue>(), Kernel.Get<IConnectedWorkbooksRepository>(),
                    Kernel.Get<IConnectedWorksheetRepository>());
                var written = write.PerformWrite(write.ConnectionData, start, default); // Start()'s body (Start names PresentationCore)
                Assert.Same(written, await Task.WhenAny(written, Task.Delay(20000))); // hung while GetActionData wiped the synced members
                Assert.Equal(RefreshProgressState.Completed, write.ConnectionData.State);
            }
            Range Header(int column) => (Range)((Worksheet)((Application)ExcelDnaUtil.Application).ActiveWorkbook.Sheets[sheet.Name]).Cells[1, column];
            Assert.Contains("North", (string)Header(3).Formula);
            Assert.Equal(150.0, JobSteps.Cell(sheet, 2, 3)); // Units row, North column, Mar 24
            Assert.DoesNotContain("South", (string)Header(4).Formula);
        }

        /// <summary>A connection made with its page left as the wizard starts it (Q1 24 active) refreshes, and opens in the dialog, whose OK
        /// refuses the page once its member is unticked.</summary>
        [Fact]
        public async Task ConnectionMadeWithItsPageUntouchedIsRefreshedAndPivoted()
        {
            var (sheet, connection) = await CreateConnection(Kernel, null);
            Assert.Equal(405.0, JobSteps.Cell(sheet, 3, 2)); // Units, North, Q1 24
            var (refreshed, state) = await Refresh(Kernel, sheet, connection);
            Assert.True(refreshed, state.ToString());
            using (await Kernel.Get<IExcelConnection>().WithActiveWorkbook())
            {
                var (_, dialog) = await OpenDialog(sheet, connection);
                var time = dialog.Pivot.Pages.Single();
                time.Filter = "Q1 24";
                time.SelectAllCommand.Execute(null); // unticked: no ticked member left on the page
                Assert.False(dialog.Confirm());
                Assert.Equal(UIStrings.PivotFilterDlg_Empty, dialog.Pivot.ValidationMessage);
                time.SelectAllCommand.Execute(null);
                Assert.True(dialog.Confirm(), dialog.Pivot.ValidationMessage);
            }
        }

        /// <summary>Without a pivot (only the page member changed) the dialog's connection is flagged (SyncActionsOnly) and the sheet refreshed.</summary>
        [Fact]
        public async Task PageMemberChosenInTheDialogIsShownAfterTheRefresh()
        {
            var (sheet, connection) = await CreateConnection(Kernel, "Jan 24");
            var facade = Kernel.Get<IKernelFacade>();
            var tracker = (IConnectionSheetTracker)facade.ConnectionGroupTracker;
            using (await Kernel.Get<IExcelConnection>().WithActiveWorkbook())
            {
                var (_, dialog) = await OpenDialog(sheet, connection);
                var time = dialog.Pivot.Pages.Single();
                time.Filter = "Jan 24";
                time.SelectAllCommand.Execute(null); // unticked
                time.Filter = "Feb 24";
                time.SelectAllCommand.Execute(null); // ticked
                Assert.True(dialog.Confirm(), dialog.Pivot.ValidationMessage);
                var pivoted = dialog.Connection;
                Assert.False(pivoted.CheckIfPivotIsRequired(out _));
                pivoted.NeedsRefresh = true; // SyncActionsOnly: the dialog's copy, its selections saved, becomes the sheet's connection
                pivoted.SetPersistentData();
                Assert.True(tracker.TryGetSheetMetaData(connection.Guid, out var metaData));
                tracker.AddOrUpdate(metaData, pivoted);
                Assert.True(tracker.TryGetConnection(sheet.ID, out var sheetConnection)); // RefreshWorksheetAsync(sheet)
                var (refreshed, state) = await Refresh(Kernel, sheet, sheetConnection);
                Assert.True(refreshed, state.ToString());
            }
            Assert.Equal(135.0, JobSteps.Cell(sheet, 3, 2)); // Units, North, Feb 24
        }
    }
}
