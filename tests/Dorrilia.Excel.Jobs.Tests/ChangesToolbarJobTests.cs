/*
 * Exercises the changes panel toggle, a send the server partly refuses, the toolbar pane button,
 * and refresh of a protected sheet, all in a live Excel session. Each test builds its connection
 * through the shared job steps and makes it active. Tests subscribe to the message queue before
 * triggering the action whose message they await, and Until polls for state that settles
 * asynchronously. The "excel" collection keeps these tests from running in parallel with other
 * classes in that collection.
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
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Changes panel, cell errors of a send, the toolbar task pane and the locked sheet, below their windows.</summary>
    [Collection("excel")]
    public class ChangesToolbarJobTests : IClassFixture<KernelFixture>
    {
        /// <summary>
        /// One fixture, with its kernel and server, serves every test in the class, so state left
        /// by one test is visible to the next.
        /// </summary>
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public ChangesToolbarJobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Re-read on each use, so it always addresses whichever sheet is active at that moment,
        /// normally the one the last connection created.
        /// </summary>
        private static Range Cells => ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells;

        /// <summary>A Revenue connection in Jan 24 (JobSteps.CreateConnection), made active as AppController does once it is made.</summary>
        private async Task<(ISheet Sheet, DorriliaConnection Connection)> CreateConnection(bool writable)
        {
            var created = await JobSteps.CreateConnection(Kernel, writable: writable);
            Facade.ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection = created.Connection;
            return created;
        }

        [Fact]
        public async Task ChangesPanelShowsTheEditsOfTheWritableConnectionAndTheToggleFollowsIt()
        {
            var (_, connection) = await CreateConnection(true);
            await Until(() => Kernel.Get<IWindowTracker>().ActiveWindow != null);
            // Create returns a new toggle view model. The test keeps this instance to watch its
            // IsChecked.
            var toggle = Kernel.Get<ShowHideChangesButtonViewModelFactory>().Create();
            Cells[4, 3].Value2 = 9.25; // Price, South, Jan 24
            var show = Queue.MessageStream<ShowChangesViewMessage>().FirstAsync().ToTask();
            // While the panel is hidden, executing the toggle asks for it to be shown. The Id of
            // the resulting ShowChangesViewMessage is the window.
            toggle.Command.Execute(null);
            var window = (await show).Id;

            // ExcelViewFactory.ShowChangesPane (the WriteBackView pane is WPF): its view model and controller, the pane
            // becoming visible (TaskPaneFactoryBase.VisibilityChanged) and the shown message.
            var panel = new ChangesViewModel(Guid.NewGuid(), window);
            Kernel.Get<ChangesViewModelController>().Initialise(panel);
            Queue.Publish(new ControlVisibilityChangedMessage(panel.Id, true));
            Queue.Publish(new OnChangesPanelShownMessage(window));
            // Asserted straight after Publish, so this expects the shown message to be handled
            // synchronously.
            Assert.True(toggle.IsChecked);
            await Until(() => panel.SelectedConnectionChangesViewModel?.Changes.Count == 1);
            // The selected entry is keyed by the connection's Guid, and it carries the edited
            // cell's new value.
            Assert.Equal(connection.Guid, panel.SelectedConnectionChangesViewModel.Id);
            Assert.Equal(9.25, panel.SelectedConnectionChangesViewModel.Changes.Single().NewValue);

            var hide = Queue.MessageStream<HideChangesViewMessage>().FirstAsync().ToTask();
            // A second execute asks for the panel to be hidden. IsChecked clears only once the
            // hidden message for that window has been published.
            toggle.Command.Execute(null);
            Queue.Publish(new OnChangesPanelHiddenMessage((await hide).Id)); // ExcelViewFactory, once the pane is hidden
            Assert.False(toggle.IsChecked);
        }

        [Fact]
        public async Task SendChangesMarksTheCellTheServerRefusesAndTheSheetShowsTheServerValue()
        {
            var (sheet, connection) = await CreateConnection(true);
            var changes = Kernel.Get<IChangesController>();
            Kernel.Get<IWriteBackController>();
            // Text is written into a cell that only takes numbers, so the server refuses this
            // value.
            Cells[4, 3].Value2 = "cheap"; // Price, South, Jan 24 takes numbers
            // GenerateChangesMessage makes the changes controller fill the connection's change
            // cache, and the wait expects exactly one entry.
            Queue.Publish(new GenerateChangesMessage(new[] { connection.Guid }));
            var cache = changes.GetSourceCache(connection.Guid).cellValueChange;
            await Until(() => cache.Count == 1);
            // Both subscriptions are taken before the send, each with a 15-second timeout, so
            // neither message is missed and a missing one fails the test.
            var complete = Queue.MessageStream<SendAndRefreshCompleteMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            var refresh = Queue.MessageStream<RefreshWorksheetMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            Queue.Publish(new SendAndRefreshMessage(new[] { connection.Guid }, cache.Items.Select(c => c.Change).ToList()));
            // The send reports failure as a whole, yet a worksheet refresh still follows it.
            Assert.False((await complete).Success);
            await refresh;
            // A further refresh must still complete cleanly despite the refused cell.
            Assert.Equal(RefreshProgressState.Completed, (await Refresh(Kernel, sheet, connection)).State);

            var change = cache.Items.Single();
            // The error reaches the change item after the send completes, so it is polled. The
            // item keeps the server's message and stays enabled.
            await Until(() => change.HasError);
            Assert.Equal("Value Type Mismatch", change.ErrorMessage);
            Assert.False(change.IsDisabled);
            // The refresh has replaced the rejected text with the server's numeric value.
            Assert.Equal(9.0, Convert.ToDouble(Cells[4, 3].Value2));
        }

        [Fact]
        public async Task MovingToAReadOnlyConnectionsSheetClosesTheChangesPanel()
        {
            var (sheet, connection) = await CreateConnection(false);
            await Until(() => Kernel.Get<IWindowTracker>().ActiveWindow != null);
            var window = Kernel.Get<IWindowTracker>().ActiveWindow.Value;
            // IsVisible is set up front, so this test needs no visibility message.
            var panel = new ChangesViewModel(Guid.NewGuid(), window) { IsVisible = true };
            Kernel.Get<ChangesViewModelController>().Initialise(panel);
            var hide = Queue.MessageStream<HideChangesViewMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            // The connection was made read-only. Switching to its sheet must hide the panel of the
            // active window and leave no connection selected.
            Queue.Publish(new OnSheetChangedMessage(sheet.ID, connection.Guid, null));
            Assert.Equal(window, (await hide).Id);
            Assert.Null(panel.SelectedConnectionChangesViewModel);
        }

        [Fact]
        public void ShowHideToolbarShowsAndHidesTheToolbarPaneOfTheWindow()
        {
            var manager = Kernel.Get<ExcelTaskPaneManager>();
            var strings = Kernel.Get<IRibbonStringProvider>();
            // The button is toggled twice: the manager's visibility and the label must flip each
            // time.
            var button = Kernel.Get<ShowHideTaskPaneButtonViewModelFactory>().Create();
            button.Command.Execute(null);
            Assert.True(manager.IsVisible);
            // The expected label is read from the same string provider, so the check does not
            // depend on the ribbon text itself.
            Assert.Equal(strings.Ribbon_HideToolbar, button.Label);
            button.Command.Execute(null);
            Assert.False(manager.IsVisible);
            Assert.Equal(strings.Ribbon_ShowToolbar, button.Label);
        }

        [Fact]
        public async Task RefreshOfALockedSheetIsRefusedWithItsMessage()
        {
            var (sheet, connection) = await CreateConnection(true);
            ((WorksheetClass)((Application)ExcelDnaUtil.Application).ActiveSheet).ProtectContents = true;
            Cells[4, 3].Value2 = 9.25;
            // Subscribed before the refresh starts, so the refreshed message carrying the
            // explanation is caught.
            var refreshed = Queue.MessageStream<ActiveWorksheetOnRefreshedMessage>().FirstAsync().ToTask();
            Assert.Equal(RefreshProgressState.WorkSheetLocked, (await Refresh(Kernel, sheet, connection)).State);
            Assert.Equal("The refresh failed because the worksheet is protected.", (await refreshed).AdditionalInformation);
            // The local edit is left untouched because the refresh wrote nothing to the protected
            // sheet.
            Assert.Equal(9.25, Cells[4, 3].Value2);
        }
    }
}
