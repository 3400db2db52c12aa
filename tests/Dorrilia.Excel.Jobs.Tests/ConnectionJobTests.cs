/*
 * Tests the sign-in and sign-out job and the create and refresh connection jobs against the
 * fixture's in-process server, driving the view models directly instead of their windows. Each
 * test signs in before any wizard step, because the wizard's lists come from the signed-in user's
 * workspaces. JobSteps.CreateConnection and Refresh run the shared wizard, write and refresh
 * steps. The view test repeats the wizard by hand so it can pick a view and a different page
 * member. Results are checked by reading Value2 from the active Excel sheet.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Sheet;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Module = QuatavioServer.Module;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Models;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Sign in/out and the connection jobs, below their windows (AppController can't be built under Mono).</summary>
    [Collection("excel")]
    public class ConnectionJobTests : IClassFixture<KernelFixture>
    {
        /// <summary>
        /// The fixture is shared by every test in this class, so the kernel, the server data and
        /// Excel keep their state between tests; each test signs in and adds its own workbook
        /// rather than relying on a clean start.
        /// </summary>
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();

        public ConnectionJobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Reads the active sheet, which is the one the latest Workbooks.Add or connection write
        /// left active; Excel hands numbers back as double, so expected values are written as 120.0
        /// and so on.
        /// </summary>
        private static object Cell(int row, int column) => ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells[row, column].Value2;

        [Fact]
        public async Task SignInRefusesAWrongPasswordAndSignOutClearsTheClients()
        {
            var auth = Kernel.Get<IAuthenticationBasicRepository>();
            // A wrong password yields false rather than an exception, and it is tried before the
            // right one so the later successful sign-in is what the rest of the test sees.
            Assert.False(await auth.TryAuthenticate("ada@example.test", "wrong"));
            Assert.True(await auth.TryAuthenticate("ada@example.test", "ada-pass-1"));
            Assert.Equal("Ada", (await Kernel.Get<IUserRepository>().Read()).Forename);

            // Workspace clients are rebuilt from the token stream; the shared client (user reads) is unauthenticated.
            Kernel.Get<IReactiveMessageQueue>().Publish(new TryLogoutMessage());
            // ThrowsAnyAsync accepts any exception type, so the test only requires that the user
            // read fails once logged out.
            await Assert.ThrowsAnyAsync<Exception>(() => Kernel.Get<IUserRepository>().Read());
        }

        /// <summary>
        /// Tests change this module's Cells, keyed as measure|region|month, to alter what the
        /// server serves after a sheet was written.
        /// </summary>
        private Module Revenue => _fixture.Server.Data.Workspaces[0].Models[0].Modules[0];

        [Fact]
        public async Task NewReadOnlyConnectionWritesTheModuleIntoTheSheet()
        {
            // The defaults are a Jan 24 page, a new workbook and a read-only connection.
            var (_, connection) = await CreateConnection(Kernel); // asserts the write Completed
            Assert.False(connection.IsWritable);
            Assert.Equal(120.0, Cell(3, 2)); // Units, North, Jan 24
            Assert.Equal(1140.0, Cell(3, 4)); // Revenue = Units * Price
        }

        /// <summary>A module's view chosen in the wizard starts as the server serves it (Line Items on rows, Time on columns, Region on pages at
        /// North); the page member ticked on its pivot step instead is the one written.</summary>
        [Fact]
        public async Task NewViewConnectionStartsFromTheServedViewLayout()
        {
            // Signs in through the repository and hands the fetched workspaces to the access
            // provider by hand, because this test builds its own wizard instead of using
            // CreateConnection.
            Assert.True(await Kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1"));
            Kernel.Get<IWorkspaceAccessProvider>().SetWorkspaces((await Facade.FetchWorkspaceRepository().Read().ToList()).ToArray());
            ((Application)ExcelDnaUtil.Application).Workbooks.Add();
            var sheet = await Facade.SheetRepository.GetActiveSheet();
            var settings = Kernel.Get<IApplicationSettings>().WorkbookSettings;
            var vm = new CreateConnectionViewModel(Facade, Facade.QuatavioServer, ImmutableVector.Zero, settings, Kernel.Get<IExcelLimitsProvider>(),
                Kernel.Get<IHelpUriProvider>(), Kernel.Get<IApplicationHostInformationProvider>(), Kernel.Get<IExcelStringProvider>(),
                Kernel.Get<IReactiveMessageQueue>(), Kernel.Get<IWorkbookTracker>(), sheet.ID);
            // Until polls every 100 ms up to 200 times, because each list loads asynchronously
            // after the previous selection, and indexing it earlier would hit an empty list.
            await JobSteps.Until(() => vm.Workspaces.Count > 0);
            vm.SelectedWorkspace = vm.Workspaces[0];
            await JobSteps.Until(() => vm.Models.Count > 0);
            vm.SelectedModel = vm.Models[0];
            await JobSteps.Until(() => vm.Modules.Count > 0);
            // CreateConnection takes the first entry named Revenue; this takes the second.
            vm.SelectedConnectionObject = vm.Modules.Where(m => m.Module.Name == "Revenue").ElementAt(1); // its view "Revenue by month"
            await JobSteps.Until(() => vm.Connection != null);
            var pivot = vm.PivotAndFilterVM;
            // Rows come before columns in the concatenation, so this order also asserts which axis
            // each dimension sits on.
            Assert.Equal(new[] { "Line Items", "Time" }, pivot.Rows.Concat(pivot.Columns).Select(d => d.Name));
            var region = pivot.Pages.Single();
            Assert.Equal("North", vm.Connection.ActivePageMemberByDimID[region.ID].Name);
            // Filter narrows the member list to one name and SelectAllCommand toggles that member,
            // so the two passes leave South as the only page member ticked.
            foreach (var member in new[] { "North", "South" }) // the served member unticked, South ticked
            {
                region.Filter = member;
                region.SelectAllCommand.Execute(null);
            }
            Assert.True(pivot.ValidateConnection(), pivot.ValidationMessage); // Finish
            var create = new CreateProgressViewModel(sheet, vm.Connection, ImmutableVector.Zero, ProgressType.Create, settings, (d, r, c) => Task.FromResult(true),
                1000, Facade, Kernel.Get<IExcelConnection>(), Kernel.Get<IReactiveMessageQueue>(), Kernel.Get<IConnectedWorkbooksRepository>(),
                Kernel.Get<IConnectedWorksheetRepository>());
            await create.PerformWrite(create.ConnectionData, ImmutableVector.Zero, default);
            // The state is checked before the cell, so a failed write shows up as a state mismatch
            // rather than as a wrong value.
            Assert.Equal(RefreshProgressState.Completed, create.ConnectionData.State);
            Assert.Equal(110.0, Cell(2, 5)); // Units, Mar 24, South
        }

        [Fact]
        public async Task RefreshWorksheetShowsAValueChangedOnTheServer()
        {
            var (sheet, connection) = await CreateConnection(Kernel);
            // The server value changes after the sheet was first written, so 90 can only reach the
            // cell through the refresh; state is passed as the message so a failed refresh reports
            // where it stopped.
            Revenue.Cells["Units|South|Jan 24"] = 90;
            var (refreshed, state) = await Refresh(Kernel, sheet, connection);
            Assert.True(refreshed, state.ToString());
            Assert.Equal(90.0, Cell(4, 2));
        }
    }
}
