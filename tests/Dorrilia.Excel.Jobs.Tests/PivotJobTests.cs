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
    /// <summary>Pivot & filter below its window (AC.5 PivotAndFilterAsync; its dialog RefreshPivotProgressViewModel builds a WPF window).</summary>
    [Collection("excel")]
    public class PivotJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;

        public PivotJobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>PivotAndFilterAsync up to its dialog: its own GetActionData and SyncViewHeaders (AC.8, private; an AppController
        /// with only its kernel facade, as its ctor can't run under Mono); returns the start cell and the dialog's clone.</summary>
        private async Task<(ImmutableVector Start, DorriliaConnection Pivoted)> OpenDialog(ISheet sheet, DorriliaConnection connection, bool sync = true)
        {
            var facade = Kernel.Get<IKernelFacade>();
            var start = await ConnectionHelper.DetermineStartingCellFromHeaders(connection, sheet, Kernel.Get<IExcelConnection>(), facade.NamedRangeRepository);
            var controller = (AppController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AppController));
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(AppController).GetField("_kernelFacade", flags).SetValue(controller, facade);
            Assert.True(await (Task<bool>)typeof(AppController).GetMethod("GetActionData", flags)
                .Invoke(controller, new object[] { connection, "Pivot", facade.CellFactory, facade.CellRepository, sync }));
            await (Task)typeof(AppController).GetMethod("SyncViewHeaders", flags).Invoke(controller, new object[] { connection, start, facade.CellRepository });
            return (start, connection.CreateClone()); // RefreshPivotProgressViewModel's Connection
        }

        /// <summary>From the ribbon the connection is synced with the model first; from the refresh dialog's Pivot it is taken as refreshed.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task PivotSwapsRowsAndColumnsOnTheSheet(bool sync)
        {
            var (sheet, connection) = await CreateConnection(Kernel, "Mar 24");
            var facade = Kernel.Get<IKernelFacade>();
            var excel = Kernel.Get<IExcelConnection>();
            using (await excel.WithActiveWorkbook())
            {
                var (start, pivoted) = await OpenDialog(sheet, connection, sync);
                (pivoted.RowDimensions, pivoted.ColumnDimensions) = (pivoted.ColumnDimensions, pivoted.RowDimensions); // the user's move
                var pivot = new PivotAndFilterViewModel(pivoted, new LimitsValueProvider(), true);
                Assert.True(pivot.ValidateConnection(), pivot.ValidationMessage);
                Assert.True(pivoted.CheckIfPivotIsRequired(out _));
                facade.ConnectionGroupTracker.AddOrUpdate(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), pivoted);
                var write = new CreateProgressViewModel(sheet, pivoted, start, ProgressType.Pivot, Kernel.Get<IApplicationSettings>().WorkbookSettings,
                    (d, r, c) => Task.FromResult(true), 1000, facade, excel, Kernel.Get<IReactiveMessageQueue>(), Kernel.Get<IConnectedWorkbooksRepository>(),
                    Kernel.Get<IConnectedWorksheetRepository>());
                var written = write.PerformWrite(write.ConnectionData, start, default); // Start()'s body (Start names PresentationCore)
                Assert.Same(written, await Task.WhenAny(written, Task.Delay(20000))); // hung while GetActionData wiped the synced members
                Assert.Equal(RefreshProgressState.Completed, write.ConnectionData.State);
            }
            Assert.Contains("North", (string)((Range)((Worksheet)((Application)ExcelDnaUtil.Application).ActiveWorkbook.Sheets[sheet.Name]).Cells[1, 3]).Formula);
            Assert.Equal(150.0, JobSteps.Cell(sheet, 2, 3)); // Units row, North column, Mar 24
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
                var (_, pivoted) = await OpenDialog(sheet, connection);
                var time = pivoted.PageDimensions.Single();
                var february = time.Value.First(m => m.Name == "Feb 24");
                february.IsSelected = true;
                pivoted.ActivePageMemberByDimID[time.Key.ID] = february;
                Assert.True(new PivotAndFilterViewModel(pivoted, new LimitsValueProvider(), true).ValidateConnection());
                Assert.False(pivoted.CheckIfPivotIsRequired(out _));
                pivoted.NeedsRefresh = true; // SyncActionsOnly: the dialog's copy, its selections saved, becomes the sheet's connection
                pivoted.SetPersistentData();
                Assert.True(tracker.TryGetSheetMetaData(connection.Guid, out var metaData));
                tracker.AddOrUpdate(metaData, pivoted);
                Assert.True(tracker.TryGetConnection(sheet.ID, out var refreshed)); // RefreshWorksheetAsync(sheet)
                var vm = new RefreshProgressViewModel(sheet, refreshed, ProgressType.Refresh, Kernel.Get<IApplicationSettings>().WorkbookSettings, facade,
                    Kernel.Get<IExcelConnection>(), Kernel.Get<IReactiveMessageQueue>(), (d, r, c) => Task.FromResult(true), 1000,
                    Kernel.Get<IConnectedWorkbooksRepository>(), Kernel.Get<IConnectedWorksheetRepository>(), Kernel.Get<IWorkspaceAccessProvider>(), null,
                    Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
                Assert.True(await vm.PerformRefresh(vm.ConnectionData, facade.NamedRangeRepository, facade.CellRepository, facade.SheetRepository, facade.CellFactory,
                    Kernel.Get<IConnectedWorksheetRepository>(), default, new CancellationTokenSource(), Kernel.Get<IWorkspaceAccessProvider>(), null,
                    Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>()), vm.ConnectionData.State.ToString()); // Start()'s body
            }
            Assert.Equal(135.0, JobSteps.Cell(sheet, 3, 2)); // Units, North, Feb 24
        }
    }
}
