/*
 * Drives the refresh-workbook job without its window. Two sheets are connected to the test server
 * for different periods, then the server's values are changed behind them. The refresh view model
 * is built from the kernel's services, and each connection it lists is refreshed in turn, which
 * must bring the new numbers into both sheets. The kernel and server come from the shared class
 * fixture. The "excel" collection keeps xUnit from running these tests in parallel with the others
 * using the same Excel application.
 */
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
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Refresh workbook, below its window (AppController can't be built under Mono).</summary>
    [Collection("excel")]
    public class PivotRefreshJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        /// <summary>
        /// Each access resolves afresh from the kernel rather than caching the service.
        /// </summary>
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IWorkbookSettings Settings => Kernel.Get<IApplicationSettings>().WorkbookSettings;
        /// <summary>
        /// The first module of the first model of the first workspace. Its cells are keyed as line
        /// item, region and period joined by '|'.
        /// </summary>
        private QuatavioServer.Module Revenue => _fixture.Server.Data.Workspaces[0].Models[0].Modules[0];

        public PivotRefreshJobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>Refresh workbook: RefreshWorksheetsMessage (every connection Guid) → AppController.RefreshWorksheetsAsync → AppController.RefreshWorksheets,
        /// whose RefreshWorkbookView starts this view model when the user clicks OK.</summary>
        [Fact]
        public async Task RefreshWorkbookRefreshesEveryConnectedSheet()
        {
            var (january, _) = await CreateConnection(Kernel, "Jan 24");
            var (february, _) = await CreateConnection(Kernel, "Feb 24", false);
            // Changed after both sheets were written, so only a refresh can put 85 and 99 into
            // them.
            Revenue.Cells["Units|South|Jan 24"] = 85;
            Revenue.Cells["Units|South|Feb 24"] = 99;
            // Built on the current sheet list, so it lists one connection per connected sheet,
            // which the count of 2 checks.
            var vm = new RefreshWorkbookViewModel(Facade, Kernel.Get<IExcelConnection>(), await Facade.SheetRepository.Read(true),
                (Dorrilia.Plugins.Excel.GUI.Interfaces.IConnectionSheetTracker)Facade.ConnectionGroupTracker, Settings, Kernel.Get<IReactiveMessageQueue>(),
                (d, r, c) => Task.FromResult(true), 1000, Kernel.Get<IConnectedWorkbooksRepository>(), Kernel.Get<IConnectedWorksheetRepository>(),
                Kernel.Get<IWorkspaceAccessProvider>(), null, false, Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            Assert.Equal(2, vm.Connections.Count);
            // Refreshes run one after another, each awaited, and a failure message reports the
            // connection's state.
            foreach (var data in vm.Connections) // Start()'s loop (Start itself names PresentationCore, which Mono lacks)
                Assert.True(await vm.PerformRefresh(data, Facade.NamedRangeRepository, Facade.CellRepository, Facade.SheetRepository, Facade.CellFactory,
                    Kernel.Get<IConnectedWorksheetRepository>(), default, new CancellationTokenSource(), Kernel.Get<IWorkspaceAccessProvider>(), null,
                    Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>()), data.State.ToString());
            // Row 4, column 2 holds Units for South in each sheet's own period.
            Assert.Equal(85.0, Cell(january, 4, 2));
            Assert.Equal(99.0, Cell(february, 4, 2));
        }
    }
}
