/*
 * Tests two view-model controllers. One filters a searchable string list by search text, ignoring
 * case. The other builds dialog buttons from command options; pressing a button publishes close
 * messages on a reactive message queue. Both run on ImmediateScheduler, so reactive work happens
 * on the test thread.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Controllers;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Integrations.Common.UI.ViewModels;
using DynamicData;
using Ninject;
using Xunit;

namespace Dorrilia.UI.Tests
{
    public class CommonUITests
    {
        [Fact]
        public void SearchableStringListFiltersItemsBySearchTextIgnoringCase()
        {
            // Keys each string by its hash, so the three distinct strings become three cache
            // entries.
            var source = new SourceCache<string, int>(s => s.GetHashCode());
            source.AddOrUpdate(new[] { "North Region", "South Region", "Widgets" });
            var viewModel = new SearchableListViewModel<string>();

            new SearchableStringListViewModelController(ImmediateScheduler.Instance, new SharedStringProvider(), () => source)
                .Initialise(viewModel);
            // The leading space lines up with the space before "Region" in two of the items. Upper
            // case is used to show that case is ignored, so only "Widgets" should drop out.
            viewModel.SearchText = " REGION";

            // Polls up to 50 times at 50 ms, about 2.5 seconds, in case the filtered view updates
            // after the assignment. The loop stops early once two items pass.
            for (var i = 0; i < 50 && viewModel.FilteredView.Count != 2; i++)
                Thread.Sleep(50);

            Assert.Equal(3, viewModel.Items.Count);
            Assert.Equal(new[] { "North Region", "South Region" }, viewModel.FilteredView.OrderBy(s => s));
        }

        [Fact]
        public void MessageDialogButtonRunsItsActionThenReportsTheResponseAndClosesTheDialog()
        {
            // Resolving the real queue from the kernel lets the test's subscriptions see what the
            // controller publishes.
            var queue = new StandardKernel(new CoreLibModule()).Get<IReactiveMessageQueue>();
            var message = new ShowMessageDialogMessage(Guid.NewGuid());
            var ran = false;
            // This is the only option, so the test expects it to become the default button with
            // the text "Yes".
            var yes = new CommandOptions { SortOrder = 1, CommandAction = () => ran = true, DialogResponse = () => false };
            yes.CommandText.OnNext("Yes");
            message.CommandsSourceCache.AddOrUpdate(yes);
            MessageDialogOnClosedMessage? closed = null;
            CloseMessageDialogMessage? close = null;
            queue.MessageStream<MessageDialogOnClosedMessage>().Subscribe(m => closed = m);
            // The close request is observed through the stateful stream, while the closed
            // notification uses the plain stream.
            queue.StatefulMessageStream<CloseMessageDialogMessage>().Subscribe(m => close = m);
            var viewModel = new DialogViewModel(message.Id);

            new MessageDialogViewModelController(queue, ImmediateScheduler.Instance).Initialise(viewModel, message);
            var button = viewModel.Commands.Single();
            // Pressing the button should run CommandAction, publish a closed message for this
            // dialog id that is not cancelled, and request that the dialog close.
            button.Command.Execute(null);

            Assert.Equal("Yes", button.Text);
            Assert.True(button.IsDefault);
            Assert.True(ran);
            Assert.Equal(message.Id, closed.Value.Guid);
            Assert.False(closed.Value.IsCancelled);
            Assert.Equal(message.Id, close.Value.Guid);
        }
    }
}
