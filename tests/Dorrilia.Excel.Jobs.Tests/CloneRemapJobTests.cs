using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Clone and remap connection, below their windows (AppController can't be built under Mono).</summary>
    [Collection("excel")]
    public class CloneRemapJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public CloneRemapJobTests(KernelFixture fixture) => _fixture = fixture;

        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++) await Task.Delay(100);
            Assert.True(done());
        }

        private static object Cell(int row, int column) => ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells[row, column].Value2;

        /// <summary>A read-only Revenue connection in a new workbook's sheet, made as ConnectionJobTests.CreateConnection does.</summary>
        private async Task<(ISheet Sheet, DorriliaConnection Connection)> CreateConnection()
        {
            Assert.True(await Kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1"));
            Kernel.Get<IWorkspaceAccessProvider>().SetWorkspaces((await Facade.FetchWorkspaceRepository().Read().ToList()).ToArray());
            ((Application)ExcelDnaUtil.Application).Workbooks.Add();
            var sheet = await Facade.SheetRepository.GetActiveSheet();
            var settings = Kernel.Get<IApplicationSettings>().WorkbookSettings;
            var vm = new CreateConnectionViewModel(Facade, Facade.QuatavioServer, ImmutableVector.Zero, settings, Kernel.Get<IExcelLimitsProvider>(),
                Kernel.Get<IHelpUriProvider>(), Kernel.Get<IApplicationHostInformationProvider>(), Kernel.Get<IExcelStringProvider>(), Queue,
                Kernel.Get<IWorkbookTracker>(), sheet.ID);
            await PickWorkspaceAndModel(vm);
            vm.SelectedConnectionObject = vm.Modules.First(m => m.Module.Name == "Revenue");
            await Until(() => vm.Connection != null);
            foreach (var member in vm.Connection.RowDimensions.Concat(vm.Connection.ColumnDimensions).SelectMany(d => d.Value)) member.IsSelected = true;
            var time = vm.Connection.PageDimensions.Single();
            var january = time.Value.First(m => m.Name == "Jan 24");
            january.IsSelected = true;
            vm.Connection.ActivePageMemberByDimID[time.Key.ID] = january;
            var create = new CreateProgressViewModel(sheet, vm.Connection, ImmutableVector.Zero, ProgressType.Create, settings, (d, r, c) => Task.FromResult(true),
                1000, Facade, Kernel.Get<IExcelConnection>(), Queue, Kernel.Get<IConnectedWorkbooksRepository>(), Kernel.Get<IConnectedWorksheetRepository>());
            await create.PerformWrite(create.ConnectionData, ImmutableVector.Zero, default);
            Assert.Equal(RefreshProgressState.Completed, create.ConnectionData.State);
            Facade.ConnectionGroupTracker.TryAdd(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), vm.Connection);
            return (sheet, vm.Connection);
        }

        /// <summary>The user's first two clicks in the wizard.</summary>
        private static async Task PickWorkspaceAndModel(CreateConnectionViewModel vm)
        {
            await Until(() => vm.Workspaces.Count > 0);
            if (vm.SelectedWorkspace == null) vm.SelectedWorkspace = vm.Workspaces[0];
            await Until(() => vm.Models.Count > 0);
            if (vm.SelectedModel == null) vm.SelectedModel = vm.Models[0];
            await Until(() => vm.Modules.Count > 0);
        }

        /// <summary>What AppController.DuplicateConnectionAsync does once the user answers Yes, up to the data sources window.</summary>
        [Fact]
        public async Task CloneDetachesTheSheetFromItsConnectionAndKeepsItsValues()
        {
            var (sheet, connection) = await CreateConnection();
            var excel = Kernel.Get<IExcelConnection>();
            Assert.True(Facade.ConnectionGroupTracker.TryGetConnection(sheet.ID, out var tracked) && tracked.Guid == connection.Guid); // CanUserContinue

            Kernel.Get<IConnectedWorksheetRepository>().SaveWorksheetMetadata(sheet.ID, new SheetMetadata(sheet.ID, null, default, null));
            excel.RemoveConnectionFromWorkBook(sheet.Name);
            Kernel.Get<ISubject<IDataSourceSettings>>().OnNext(Kernel.Get<IApplicationSettingsRepository>().LoadSettings().GetSelectedDataSourceSettings());

            Assert.False(excel.TryGetSheetProperty(sheet.Name, "Dorrilia", out _));
            Assert.Equal(120.0, Cell(3, 2));
        }

        /// <summary>A workbook whose connection names a workspace and model this server doesn't have: WorkbookConnectionValidator
        /// offers it for remap, the dialog's Remap button asks for it, and what TryRemapConnectionAsync does around the wizard points
        /// it at the served module; the user's refresh then shows the server's values.</summary>
        [Fact]
        public async Task AConnectionFromAnotherServerIsOfferedForRemapAndRemappedToTheServedModule()
        {
            var (sheet, created) = await CreateConnection();
            var tracker = Facade.ConnectionGroupTracker;
            var foreign = created.Remap(null, Guid.NewGuid(), "Old workspace", Guid.NewGuid(), "Old model", null, null, null, null);
            foreign.SheetId = sheet.ID;
            tracker.AddOrUpdate(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), foreign);
            Kernel.Get<IConnectedWorksheetRepository>().SaveWorksheetConnectionData(sheet.ID, foreign);

            // On open (Bootstrapper keeps one validator): the workbook loads and the signed-in user is on the stream.
            Kernel.Get<WorkbookConnectionValidator>();
            var shown = Queue.MessageStream<ShowRemapConnectionsDialogMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            Queue.Publish(new OnWorkbookLoadedMessage());
            Kernel.Get<ISubject<User>>().OnNext(await Kernel.Get<IUserRepository>().Read());
            var offered = await shown;
            Assert.Equal(foreign.Guid, offered.Connections.Single().Guid);

            // ViewFactoryBase.CreateRemapConnectionsDialog, then the user clicks Remap on the row.
            var factory = Kernel.Get<IRemapConnectionsViewModelFactory>();
            var dialog = factory.Create(vm => vm.SetGuid(offered.Id));
            await factory.PopulateDataAsync(dialog, offered.Connections);
            var remap = Queue.MessageStream<RemapConnectionsMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            dialog.Connections.Single().Command.Command.Execute(null);
            var connectionId = (await remap).Connection.Guid;

            // TryRemapConnectionAsync(connectionId)
            var connection = tracker.GetConnection(connectionId);
            Assert.True(tracker.TryGetSheetId(connection.Guid, out var sheetId));
            var wizard = new CreateConnectionViewModel(connection, Facade, Facade.QuatavioServer, default, null, Kernel.Get<IExcelLimitsProvider>(),
                Kernel.Get<IHelpUriProvider>(), Kernel.Get<IApplicationHostInformationProvider>(), Kernel.Get<IExcelStringProvider>(), Queue,
                Kernel.Get<IWorkbookTracker>());
            await PickWorkspaceAndModel(wizard); // the old workspace and model aren't served, so the user picks them
            await Until(() => wizard.ExistingConnection != null); // the module is found by its id
            var remapped = wizard.ExistingConnection;
            remapped.SheetId = sheetId;
            tracker.AddOrUpdateInGroup(remapped);
            tracker.AddOrUpdateInSheets(remapped);
            Assert.True(Kernel.Get<IConnectedWorksheetRepository>().TryGetConnectedWorksheet(sheetId, out var worksheet));
            Kernel.Get<IConnectedWorksheetRepository>().SaveWorksheetConnectionData(worksheet.Id, remapped);
            Assert.Same(remapped, tracker.GetConnection(sheet.ID));
            Assert.Equal(_fixture.Server.Data.Workspaces[0].Models[0].Id, remapped.ModelID);

            // The user refreshes the sheet.
            _fixture.Server.Data.Workspaces[0].Models[0].Modules[0].Cells["Units|North|Jan 24"] = 125;
            var refresh = new RefreshProgressViewModel(sheet, remapped, ProgressType.Refresh, Kernel.Get<IApplicationSettings>().WorkbookSettings, Facade,
                Kernel.Get<IExcelConnection>(), Queue, (d, r, c) => Task.FromResult(true), 1000, Kernel.Get<IConnectedWorkbooksRepository>(),
                Kernel.Get<IConnectedWorksheetRepository>(), Kernel.Get<IWorkspaceAccessProvider>(), null, Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            Assert.True(await refresh.PerformRefresh(refresh.ConnectionData, Facade.NamedRangeRepository, Facade.CellRepository, Facade.SheetRepository,
                Facade.CellFactory, Kernel.Get<IConnectedWorksheetRepository>(), default, new CancellationTokenSource(), Kernel.Get<IWorkspaceAccessProvider>(),
                null, Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>()), refresh.ConnectionData.State.ToString());
            Assert.Equal(125.0, Cell(3, 2));
        }
    }
}
