using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Send changes from the changes pane (WriteBackView is WPF: its view model, as ExcelViewFactory.ShowChangesPane builds it).</summary>
    [Collection("excel")]
    public class ChangesSendJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public ChangesSendJobTests(KernelFixture fixture) => _fixture = fixture;

        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++) await Task.Delay(100);
            Assert.True(done());
        }

        /// <summary>The steps of ChangesToolbarJobTests.CreateConnection: a writable Revenue connection in Jan 24, made active.</summary>
        private async Task<DorriliaConnection> CreateWritableConnection()
        {
            Assert.True(await Kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1"));
            Kernel.Get<IWorkspaceAccessProvider>().SetWorkspaces((await Facade.FetchWorkspaceRepository().Read().ToList()).ToArray());
            ((Application)ExcelDnaUtil.Application).Workbooks.Add();
            var sheet = await Facade.SheetRepository.GetActiveSheet();
            var settings = Kernel.Get<IApplicationSettings>().WorkbookSettings;
            var vm = new CreateConnectionViewModel(Facade, Facade.QuatavioServer, ImmutableVector.Zero, settings, Kernel.Get<IExcelLimitsProvider>(),
                Kernel.Get<IHelpUriProvider>(), Kernel.Get<IApplicationHostInformationProvider>(), Kernel.Get<IExcelStringProvider>(), Queue,
                Kernel.Get<IWorkbookTracker>(), sheet.ID) { IsWritable = true };
            await Until(() => vm.Workspaces.Count > 0);
            vm.SelectedWorkspace = vm.Workspaces[0];
            await Until(() => vm.Models.Count > 0);
            vm.SelectedModel = vm.Models[0];
            await Until(() => vm.Modules.Count > 0);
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
            Facade.ConnectionGroupTracker.TryAdd(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), vm.Connection);
            Facade.ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection = vm.Connection;
            return vm.Connection;
        }

        [Fact]
        public async Task SubmitInTheChangesPaneWritesTheEditToTheServerAndClearsTheList()
        {
            await CreateWritableConnection();
            Kernel.Get<IWriteBackController>();
            await Until(() => Kernel.Get<IWindowTracker>().ActiveWindow != null);
            var window = Kernel.Get<IWindowTracker>().ActiveWindow.Value;
            ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells[4, 3].Value2 = 9.25; // Price, South, Jan 24
            var pane = new ChangesViewModel(Guid.NewGuid(), window);
            Kernel.Get<ChangesViewModelController>().Initialise(pane);
            Queue.Publish(new ControlVisibilityChangedMessage(pane.Id, true)); // the pane becoming visible
            await Until(() => pane.SelectedConnectionChangesViewModel?.Changes.Count == 1);

            var changes = pane.SelectedConnectionChangesViewModel;
            var hide = Queue.MessageStream<HideChangesViewMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            await changes.SubmitChangesCommand.Execute(); // the Submit button
            Assert.Equal(window, (await hide).Id); // the pane closes once the send succeeds
            Assert.Equal(9.25, Convert.ToDouble(_fixture.Server.Data.Workspaces[0].Models[0].Modules[0].Cells["Price|South|Jan 24"]));
            await Until(() => changes.Changes.Count == 0 && !changes.IsSubmittingChanges);
        }
    }
}
