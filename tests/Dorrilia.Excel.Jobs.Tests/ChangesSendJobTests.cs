/*
 * Runs the changes pane end to end in a live Excel session. A writable connection is made active
 * and a cell is edited. The pane's view model, initialised and reported visible as the pane
 * factory would do, must then list the edit. Pressing Submit must publish the hide message for the
 * window, write the value to the in-process server, and leave the list empty. Waits use Until
 * polling, because each of these states is reached asynchronously.
 */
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
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>Send changes from the changes pane (WriteBackView is WPF: its view model, as ExcelViewFactory.ShowChangesPane builds it).</summary>
    [Collection("excel")]
    public class ChangesSendJobTests : IClassFixture<KernelFixture>
    {
        /// <summary>
        /// The fixture holds the kernel and the test server and is shared by every test in the
        /// class. Kernel, Facade and Queue are resolved again on each access rather than cached.
        /// </summary>
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public ChangesSendJobTests(KernelFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task SubmitInTheChangesPaneWritesTheEditToTheServerAndClearsTheList()
        {
            var (_, connection) = await CreateConnection(Kernel, writable: true);
            Facade.ConnectionGroupTracker.ConnectionSheetTrackerViewModel.ActiveConnection = connection; // as AppController does once it is made
            // Resolved only so the kernel constructs it; the returned instance is not kept.
            Kernel.Get<IWriteBackController>();
            await Until(() => Kernel.Get<IWindowTracker>().ActiveWindow != null);
            var window = Kernel.Get<IWindowTracker>().ActiveWindow.Value;
            ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveSheet).Cells[4, 3].Value2 = 9.25; // Price, South, Jan 24
            // The pane is initialised and reported visible before the wait, which then expects
            // exactly the one edit made above.
            var pane = new ChangesViewModel(Guid.NewGuid(), window);
            Kernel.Get<ChangesViewModelController>().Initialise(pane);
            Queue.Publish(new ControlVisibilityChangedMessage(pane.Id, true)); // the pane becoming visible
            await Until(() => pane.SelectedConnectionChangesViewModel?.Changes.Count == 1);

            var changes = pane.SelectedConnectionChangesViewModel;
            // The subscription is taken before Submit runs, so the hide message cannot be missed.
            // The 15-second timeout turns a missing message into a failure.
            var hide = Queue.MessageStream<HideChangesViewMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            await changes.SubmitChangesCommand.Execute(); // the Submit button
            Assert.Equal(window, (await hide).Id); // the pane closes once the send succeeds
            // The server stores cells keyed by the line item and its members joined with '|'.
            Assert.Equal(9.25, Convert.ToDouble(_fixture.Server.Data.Workspaces[0].Models[0].Modules[0].Cells["Price|South|Jan 24"]));
            // The list is cleared and the submitting flag reset after the pane hides, so these are
            // polled rather than asserted at once.
            await Until(() => changes.Changes.Count == 0 && !changes.IsSubmittingChanges);
        }
    }
}
