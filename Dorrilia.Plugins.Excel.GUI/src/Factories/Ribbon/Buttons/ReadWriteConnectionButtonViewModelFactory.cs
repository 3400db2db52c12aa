/*
 * Builds the ribbon button that asks for a new read-write connection, publishing a
 * CreateConnectionMessage with ConnectionType.ReadWrite when clicked. Enabling follows the user
 * stream, the workbook tracker's availability stream and the add-in's enabled flag. Visibility is
 * driven entirely by a stream the caller passes to Create. The button starts hidden and disabled
 * and changes only as those streams emit.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using Dorrilia.Spreadsheet.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class ReadWriteConnectionButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public ReadWriteConnectionButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            IWorkbookTracker workbookTracker,
            ISubject<User> userStream,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _workbookTracker = workbookTracker;
            _userStream = userStream;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // Nothing is emitted until both the user stream and the workbook availability stream
            // have produced a value; WhenAnyValue supplies IsAddinEnabled at once. The button
            // turns on only when a workbook is available, a user is signed in and the add-in is
            // enabled. A null user, or false from either flag, keeps it off.
            yield return _userStream
                .CombineLatest(
                    _workbookTracker.IsWorkbookAvailableStream,
                    viewModel.WhenAnyValue(x => x.IsAddinEnabled),
                    (user, workbookAvailable, isAddinEnabled) => (user, workbookAvailable, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(
                    result =>
                    {
                        viewModel.IsEnabled = result.workbookAvailable && result.user != null && result.isAddinEnabled;
                    });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = false;
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.ReadWriteConnection_32;
            viewModel.Icon48 = _iconProvider.ReadWriteConnection_48;
            viewModel.Icon64 = _iconProvider.ReadWriteConnection_64;
            viewModel.Icon128 = _iconProvider.ReadWriteConnection_128;
           
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new CreateConnectionMessage(ConnectionType.ReadWrite)));

            viewModel.Label = _stringProvider.Ribbon_CreateWritableConnection;
            viewModel.ScreenTip = _stringProvider.Ribbon_CreateWritableConnection;
            viewModel.SuperTip = _stringProvider.Ribbon_CreateWritableConnection_ToolTipTitle;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Takes the visibility stream as an argument instead of overriding the parameterless
        /// Create, so each caller decides when the button appears. PopulateDataAsync runs first to
        /// set the hidden default, then the shared subscriptions are set up, then the visibility
        /// subscription is added.
        /// </summary>
        public RibbonButtonViewModel Create(IObservable<bool> isVisibleStream)
        {
            var ribbonCommandViewModel = new RibbonButtonViewModel();

            PopulateDataAsync(ribbonCommandViewModel);

            RegisterBaseDisposables(ribbonCommandViewModel);
            Initialise(ribbonCommandViewModel);
            // The subscription is handed to the view model with RegisterDisposable rather than
            // returned from InitialiseSubscriptions, because it needs the caller's stream. The
            // button stays hidden until that stream first emits true.
            ribbonCommandViewModel.RegisterDisposable(
                isVisibleStream
                    .ObserveOn(_scheduler)
                    .Subscribe(b => ribbonCommandViewModel.IsVisible = b));

            return ribbonCommandViewModel;
        }
    }
}
