using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Refresh workbook, below its window (AppController can't be built under Mono).</summary>
    [Collection("excel")]
    public class PivotRefreshJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IWorkbookSettings Settings => Kernel.Get<IApplicationSettings>().WorkbookSettings;
        private QuatavioServer.Module Revenue => _fixture.Server.Data.Workspaces[0].Models[0].Modules[0];

        public PivotRefreshJobTests(KernelFixture fixture) => _fixture = fixture;

        internal static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++) await Task.Delay(100);
            Assert.True(done());
        }

        internal static object Cell(ISheet sheet, int row, int column) =>
            ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveWorkbook.Sheets[sheet.Name]).Cells[row, column].Value2;

        /// <summary>As ConnectionJobTests.CreateConnection (AppController.CreateConnectionAsync below its window): the Revenue module
        /// with every row and column member and page member <paramref name="month"/>, written into a new sheet (of a new workbook).</summary>
        internal static async Task<(ISheet Sheet, DorriliaConnection Connection)> CreateConnection(IKernel kernel, string month, bool newWorkbook = true)
        {
            var facade = kernel.Get<IKernelFacade>();
            Assert.True(await kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1"));
            kernel.Get<IWorkspaceAccessProvider>().SetWorkspaces((await facade.FetchWorkspaceRepository().Read().ToList()).ToArray());
            var excel = (Application)ExcelDnaUtil.Application;
            if (newWorkbook) excel.Workbooks.Add(); else excel.ActiveWorkbook.Worksheets.Add();
            var sheet = await facade.SheetRepository.GetActiveSheet();
            var settings = kernel.Get<IApplicationSettings>().WorkbookSettings;
            var queue = kernel.Get<IReactiveMessageQueue>();
            var vm = new CreateConnectionViewModel(facade, facade.QuatavioServer, ImmutableVector.Zero, settings, kernel.Get<IExcelLimitsProvider>(),
                kernel.Get<IHelpUriProvider>(), kernel.Get<IApplicationHostInformationProvider>(), kernel.Get<IExcelStringProvider>(), queue,
                kernel.Get<IWorkbookTracker>(), sheet.ID);
            await Until(() => vm.Workspaces.Count > 0);
            vm.SelectedWorkspace = vm.Workspaces[0];
            await Until(() => vm.Models.Count > 0);
            vm.SelectedModel = vm.Models[0];
            await Until(() => vm.Modules.Count > 0);
            vm.SelectedConnectionObject = vm.Modules.First(m => m.Module.Name == "Revenue");
            await Until(() => vm.Connection != null);
            foreach (var member in vm.Connection.RowDimensions.Concat(vm.Connection.ColumnDimensions).SelectMany(d => d.Value)) member.IsSelected = true;
            var time = vm.Connection.PageDimensions.Single();
            var page = time.Value.First(m => m.Name == month);
            page.IsSelected = true;
            vm.Connection.ActivePageMemberByDimID[time.Key.ID] = page;
            Assert.True(vm.PivotAndFilterVM.ValidateConnection(), vm.PivotAndFilterVM.ValidationMessage);
            var create = new CreateProgressViewModel(sheet, vm.Connection, ImmutableVector.Zero, ProgressType.Create, settings, (d, r, c) => Task.FromResult(true),
                1000, facade, kernel.Get<IExcelConnection>(), queue, kernel.Get<IConnectedWorkbooksRepository>(), kernel.Get<IConnectedWorksheetRepository>());
            await create.PerformWrite(create.ConnectionData, ImmutableVector.Zero, default);
            Assert.Equal(RefreshProgressState.Completed, create.ConnectionData.State);
            facade.ConnectionGroupTracker.TryAdd(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), vm.Connection);
            return (sheet, vm.Connection);
        }

        /// <summary>Refresh workbook: RefreshWorksheetsMessage (every connection Guid) → AC.2 RefreshWorksheetsAsync → AC.5 RefreshWorksheets,
        /// whose RefreshWorkbookView starts this view model when the user clicks OK.</summary>
        [Fact]
        public async Task RefreshWorkbookRefreshesEveryConnectedSheet()
        {
            var (january, _) = await CreateConnection(Kernel, "Jan 24");
            var (february, _) = await CreateConnection(Kernel, "Feb 24", false);
            Revenue.Cells["Units|South|Jan 24"] = 85;
            Revenue.Cells["Units|South|Feb 24"] = 99;
            var vm = new RefreshWorkbookViewModel(Facade, Kernel.Get<IExcelConnection>(), await Facade.SheetRepository.Read(true),
                (Dorrilia.Plugins.Excel.GUI.Interfaces.IConnectionSheetTracker)Facade.ConnectionGroupTracker, Settings, Kernel.Get<IReactiveMessageQueue>(),
                (d, r, c) => Task.FromResult(true), 1000, Kernel.Get<IConnectedWorkbooksRepository>(), Kernel.Get<IConnectedWorksheetRepository>(),
                Kernel.Get<IWorkspaceAccessProvider>(), null, false, Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            Assert.Equal(2, vm.Connections.Count);
            foreach (var data in vm.Connections) // Start()'s loop (Start itself names PresentationCore, which Mono lacks)
                Assert.True(await vm.PerformRefresh(data, Facade.NamedRangeRepository, Facade.CellRepository, Facade.SheetRepository, Facade.CellFactory,
                    Kernel.Get<IConnectedWorksheetRepository>(), default, new CancellationTokenSource(), Kernel.Get<IWorkspaceAccessProvider>(), null,
                    Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>()), data.State.ToString());
            Assert.Equal(85.0, Cell(january, 4, 2));
            Assert.Equal(99.0, Cell(february, 4, 2));
        }
    }
}
