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
using Dorrilia.Integrations.Connection.Interfaces;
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
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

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

        private static object Cell(int row, int column) => ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells[row, column].Value2;

        /// <summary>The user's first two clicks in the wizard.</summary>
        private static async Task PickWorkspaceAndModel(CreateConnectionViewModel vm)
        {
            await Until(() => vm.Workspaces.Count > 0);
            if (vm.SelectedWorkspace == null) vm.SelectedWorkspace = vm.Workspaces[0];
            await Until(() => vm.Models.Count > 0);
            if (vm.SelectedModel == null) vm.SelectedModel = vm.Models[0];
            await Until(() => vm.Modules.Count > 0);
        }

        /// <summary>A workbook whose connection names a workspace and model this server doesn't have: WorkbookConnectionValidator
        /// offers it for remap, the dialog's Remap button asks for it, and what TryRemapConnectionAsync does around the wizard points
        /// it at the served module; the user's refresh then shows the server's values.</summary>
        [Fact]
        public async Task AConnectionFromAnotherServerIsOfferedForRemapAndRemappedToTheServedModule()
        {
            var (sheet, created) = await CreateConnection(Kernel);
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
            await Until(() => wizard.PivotAndFilterVM != null); // the module is found by its id, its dimensions read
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
            var (refreshed, state) = await Refresh(Kernel, sheet, remapped);
            Assert.True(refreshed, state.ToString());
            Assert.Equal(125.0, Cell(3, 2));
        }

        /// <summary>A connection read back from a saved workbook has no dimension data (the workbook keeps none): the remap wizard of
        /// AppController.TryRemapConnectionAsync reads them from the server for the module, so the user's Finish is accepted.</summary>
        [Fact]
        public async Task AConnectionReadBackFromASavedWorkbookIsRemapped()
        {
            var (sheet, _) = await CreateConnection(Kernel);
            Kernel.Get<IConnectedWorksheetRepository>().SaveWorksheetMetadata(sheet.ID, Facade.ConnectionGroupTracker.TryGetAllSheetMetaData()
                .Single(m => m.SheetId == sheet.ID)); // AppController.CreateConnectionAsync's PersistSheetMetaData
            Assert.True((await Kernel.Get<ICurrentConnectedWorksheetFactoryProxy>().TryCreateAsync(sheet.ID, sheet.Name)).TryGetValue(out var saved));

            var wizard = new CreateConnectionViewModel((DorriliaConnection)saved.Connections.Single(), Facade, Facade.QuatavioServer, default, null,
                Kernel.Get<IExcelLimitsProvider>(), Kernel.Get<IHelpUriProvider>(), Kernel.Get<IApplicationHostInformationProvider>(),
                Kernel.Get<IExcelStringProvider>(), Queue, Kernel.Get<IWorkbookTracker>());
            await PickWorkspaceAndModel(wizard);
            await Until(() => wizard.PivotAndFilterVM != null);
            Assert.True(wizard.PivotAndFilterVM.ValidateConnection(), wizard.PivotAndFilterVM.ValidationMessage); // CreateConnectionView's Finish
        }
    }
}
