/*
 * Defines the refresh-worksheet ribbon button on top of RefreshGenericButtonViewModelFactory,
 * overriding only PopulateDataAsync. Every constructor argument, including the connection sheet
 * tracker and the user stream, goes to that base. The button is set visible but disabled, with
 * four icon sizes and a label reused as the screen tip. Its command publishes a
 * RefreshWorksheetMessage, which RibbonMessageFactory labels Refresh Current Connection.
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
    using ViewModels;

    public class RefreshWorksheetButtonViewModelFactory : RefreshGenericButtonViewModelFactory
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IConnectionSheetTracker _connectionTracker;

        public RefreshWorksheetButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                              ISubject<User> userStream, IReactiveMessageQueue messageQueue,
                                              IScheduler scheduler, IConnectionSheetTracker connectionTracker)
            : base(iconProvider, stringProvider, userStream, messageQueue, scheduler, connectionTracker)
        {
            this._iconProvider = iconProvider;
            this._stringProvider = stringProvider;
            this._userStream = userStream;
            this._messageQueue = messageQueue;
            this._scheduler = scheduler;
            this._connectionTracker = connectionTracker;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            // Begins disabled; this class never enables it.
            viewModel.IsEnabled = false;

            // Only the sizes from 32 to 128 are assigned; Icon16 is not set here.
            viewModel.Icon32 = _iconProvider.RefreshWorksheet_32;
            viewModel.Icon48 = _iconProvider.RefreshWorksheet_48;
            viewModel.Icon64 = _iconProvider.RefreshWorksheet_64;
            viewModel.Icon128 = _iconProvider.RefreshWorksheet_128;

            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // The message is built with no arguments, so the command itself names no worksheet
                // or connection.
                _messageQueue.Publish(new RefreshWorksheetMessage());
            });

            viewModel.Label = _stringProvider.Ribbon_RefreshSheetBtn;
            viewModel.ScreenTip = _stringProvider.Ribbon_RefreshSheetBtn;
            viewModel.SuperTip = _stringProvider.Ribbon_RefreshSheetBtn_ToolTip;

            // Completes synchronously with true, like the other ribbon button factories.
            return Task.FromResult(true);
        }
    }
}
