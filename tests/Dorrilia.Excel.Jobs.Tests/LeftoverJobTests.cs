using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection.Interfaces;
using Ninject;
using Xunit;

namespace Dorrilia.Excel.Jobs.Tests
{
    [Collection("excel")]
    public class LeftoverJobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        public LeftoverJobTests(KernelFixture fixture) => _fixture = fixture;

        private class Offered : IConnection
        {
            public Guid Guid { get; } = Guid.NewGuid();
            public Guid ModelId => default; public Guid WorkspaceId => default; public long SheetId => 1;
            public string Name => "Revenue"; public Guid? GroupId => null; public DateTime LastRefreshed => default;
        }

        /// <summary>The remap dialog's row: its Remap click asks AppController to remap; once the remap is saved the handler
        /// publishes OnConnectionsRemappedMessage (AppController can't be built under Mono) and the row's button is disabled.</summary>
        [Fact]
        public async Task ARemappedRowOfTheRemapDialogCanNoLongerBeRemapped()
        {
            var queue = Kernel.Get<IReactiveMessageQueue>();
            var factory = Kernel.Get<IRemapConnectionsViewModelFactory>();
            var dialog = factory.Create(vm => vm.SetGuid(Guid.NewGuid()));
            await factory.PopulateDataAsync(dialog, new[] { new Offered() });
            var button = dialog.Connections.Single().Command.Command;
            var asked = queue.MessageStream<RemapConnectionsMessage>().FirstAsync().Timeout(TimeSpan.FromSeconds(15)).ToTask();
            button.Execute(null);
            var m = await asked;
            queue.Publish(new OnConnectionsRemappedMessage(m.Connection.GroupId ?? m.Connection.Guid)); // AppController.2's handler, remap saved
            Assert.False(button.CanExecute(null));
        }
    }
}
