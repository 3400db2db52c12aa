/*
 * Supplies the read-only variant of the create-connection ribbon button. It overrides only
 * PopulateDataAsync of GenericConnectionButtonViewModelFactory; construction, initialisation and
 * any subscriptions come from that base class, which receives every constructor argument. The
 * button starts visible but disabled. Its click publishes a CreateConnectionMessage with
 * ConnectionType.ReadOnly, which RibbonMessageFactory describes as New Read-Only Connection.
 */
namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    using System.Reactive.Concurrency;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using CoreLib.Interfaces;
    using Plugins.Data.Models;
    using Interfaces;
    using Messages;
    using ReactiveUI;
    using Spreadsheet.Interfaces;
    using ViewModels;

    public class ReadOnlyConnectionButtonViewModelFactory : GenericConnectionButtonViewModelFactory
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Every argument is forwarded to the base and also kept in a field; this class reads only
        /// the icon provider, the string provider and the message queue.
        /// </summary>
        public ReadOnlyConnectionButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                            IWorkbookTracker workbookTracker, ISubject<User> userStream,
                                            IReactiveMessageQueue messageQueue, IScheduler scheduler)
            : base(iconProvider, stringProvider, workbookTracker, userStream, messageQueue, scheduler)
        {
            this._iconProvider = iconProvider;
            this._stringProvider = stringProvider;
            this._workbookTracker = workbookTracker;
            this._userStream = userStream;
            this._messageQueue = messageQueue;
            this._scheduler = scheduler;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            // Starts disabled; nothing in this class sets IsEnabled to true.
            viewModel.IsEnabled = false;

            // No 16-pixel icon is set here, only the sizes from 32 to 128.
            viewModel.Icon32 = _iconProvider.ReadOnlyConnection_32;
            viewModel.Icon48 = _iconProvider.ReadOnlyConnection_48;
            viewModel.Icon64 = _iconProvider.ReadOnlyConnection_64;
            viewModel.Icon128 = _iconProvider.ReadOnlyConnection_128;

            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // The connection type is fixed at ReadOnly. Any other value would make
                // RibbonMessageFactory describe the message as New Read/Write Connection instead.
                _messageQueue.Publish(new CreateConnectionMessage(ConnectionType.ReadOnly));
            });

            viewModel.Label = _stringProvider.Ribbon_CreateConnection;
            viewModel.ScreenTip = _stringProvider.Ribbon_CreateConnection_ToolTipTitle;
            viewModel.SuperTip = _stringProvider.Ribbon_CreateConnection_ToolTip;

            return Task.FromResult(true);
        }
    }
}
