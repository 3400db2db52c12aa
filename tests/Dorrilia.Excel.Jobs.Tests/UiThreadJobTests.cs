using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Jobs whose steps run in the order the Bootstrapper's schedulers give them: queued on the dispatcher of Excel's UI thread.</summary>
    [Collection("excel")]
    public class UiThreadJobTests : IClassFixture<DispatcherKernelFixture>
    {
        private readonly DispatcherKernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IConnectionGroupTracker Tracker => Kernel.Get<IConnectionGroupTracker>();

        public UiThreadJobTests(DispatcherKernelFixture fixture) => _fixture = fixture;

        /// <summary>Clone (CloneConnectionMessage → AppController.DuplicateConnectionAsync, on the UI thread): once the user answers Yes to its
        /// message box, its own step detaches the sheet and opens the data sources window (both windows are WPF, which Mono lacks).</summary>
        [Fact]
        public async Task CloneDetachesTheSheetFromItsConnectionAndKeepsItsValues()
        {
            var (sheet, connection) = await CreateConnection(Kernel);
            Tracker.ConnectionSheetTrackerViewModel.ActiveConnection = connection;
            var controller = Controller(Kernel, "_messageQueue", "_kernelFacade", "_excelConnection", "_applicationSettingsRepository", "_dataSourceSettingStream",
                "_connectedWorkbooksRepository", "_connectedWorksheetRepository", "_excelToolbar", "_connectionTracker");
            var step = typeof(AppController).GetNestedTypes(BindingFlags.NonPublic).SelectMany(t => t.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
                .Single(m => m.Name.StartsWith("<DuplicateConnectionAsync>"));
            var closure = Activator.CreateInstance(step.DeclaringType);
            step.DeclaringType.GetField("<>4__this").SetValue(closure, controller);
            step.DeclaringType.GetField("sheet").SetValue(closure, sheet);

            // Mono stops the step at the first member it lacks: the toolbar's Dispatcher.Invoke(Action), or the data sources window.
            await Assert.ThrowsAsync<TargetInvocationException>(() => _fixture.Ui.InvokeAsync(() => step.Invoke(closure, null)));
            await _fixture.Idle();

            Assert.False(Kernel.Get<IExcelConnection>().TryGetSheetProperty(sheet.Name, "Dorrilia", out _));
            Assert.False(Tracker.TryGetConnection(sheet.ID, out _));
            Assert.Null(controller.ActiveConnection);
            Assert.Equal(120.0, Cell(sheet, 3, 2));
        }

        /// <summary>Refresh workbook: AppController.RefreshWorksheets makes the view model on the UI thread, and RefreshWorkbookView's OK starts it
        /// on the pool; the finished event the view handles (btnCancel.Focus()) comes on the UI thread.</summary>
        [Fact]
        public async Task RefreshWorkbookRaisesItsFinishedEventOnTheUiThread()
        {
            var (sheet, _) = await CreateConnection(Kernel);
            var facade = Kernel.Get<IKernelFacade>();
            var sheets = await facade.SheetRepository.Read(true);
            RefreshWorkbookViewModel vm = null;
            Thread ui = null;
            await _fixture.Ui.InvokeAsync(() =>
            {
                ui = Thread.CurrentThread;
                vm = new RefreshWorkbookViewModel(facade, Kernel.Get<IExcelConnection>(), sheets, (IConnectionSheetTracker)Tracker,
                    Kernel.Get<IApplicationSettings>().WorkbookSettings, Kernel.Get<IReactiveMessageQueue>(), (d, r, c) => Task.FromResult(true), 1000,
                    Kernel.Get<IConnectedWorkbooksRepository>(), Kernel.Get<IConnectedWorksheetRepository>(), Kernel.Get<IWorkspaceAccessProvider>(),
                    null, false, Kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            });
            var finished = new TaskCompletionSource<Thread>();
            vm.RefreshComplete += _ => finished.SetResult(Thread.CurrentThread);

            await Task.Run(() => vm.Start());

            Assert.Same(ui, await finished.Task);
            Assert.Equal(RefreshProgressState.CompletedSuccessfully, vm.Connections.Single(c => c.Sheet.ID == sheet.ID).State);
        }
    }
}
