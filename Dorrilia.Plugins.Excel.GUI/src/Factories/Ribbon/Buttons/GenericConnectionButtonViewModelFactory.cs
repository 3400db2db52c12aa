/*
 * Builds the ribbon view model for the create-connection button, whose command publishes a
 * read-only CreateConnectionMessage on the message queue. PopulateDataAsync fills in the icons,
 * texts and command, leaving the button visible but disabled. The subscription from
 * InitialiseSubscriptions then enables it only while a workbook is available, a user is present
 * and the add-in is enabled. The extra Create overload adds a caller-supplied visibility stream
 * and chooses between two labels.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using ReactiveUI;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class GenericConnectionButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;


        public GenericConnectionButtonViewModelFactory(IRibbonIconProvider iconProvider,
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
            // CombineLatest emits nothing until every source has produced a value, so
            // StartWith(false) gives it a workbook value at once. WhenAnyValue yields the current
            // IsAddinEnabled on subscribing, which leaves the user stream as the input the first
            // update waits for.
            yield return _workbookTracker.IsWorkbookAvailableStream.StartWith(false)
                .CombineLatest(_userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled),
                    (w, u, z) => (u, w, z))
                .ObserveOn(_scheduler)
                .Subscribe(o =>
                {
                    // All three must hold, so a null user disables the button even when a workbook
                    // is open and the add-in is enabled.
                    viewModel.IsEnabled = o.w && o.u != null && o.z;
                });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            
            // The button starts disabled so it stays off until the availability subscription has
            // produced its first combined value.
            viewModel.IsEnabled = false;

            viewModel.Icon32 = _iconProvider.GenericConnection_32;
            viewModel.Icon48 = _iconProvider.GenericConnection_48;
            viewModel.Icon64 = _iconProvider.GenericConnection_64;
            viewModel.Icon128 = _iconProvider.GenericConnection_128;
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new CreateConnectionMessage(ConnectionType.ReadOnly));
            });
            viewModel.Label = _stringProvider.Ribbon_CreateConnection;
            viewModel.ScreenTip = _stringProvider.Ribbon_CreateConnection_ToolTipTitle;
            viewModel.SuperTip = _stringProvider.Ribbon_CreateConnection_ToolTip;
            return Task.FromResult(true);
        }

        public RibbonButtonViewModel Create(IObservable<bool> isVisibleStream, bool isNot, bool isMenu = false)
        {
            var vm = base.Create();
            
            // isNot inverts the stream: with isNot true, a value of true hides the button and
            // false shows it. The subscription is registered with the view model rather than
            // returned.
            vm.RegisterDisposable(isVisibleStream.ObserveOn(_scheduler).Subscribe(b => vm.IsVisible = isNot ? !b : b));
            // This is set after base.Create, so it replaces any label assigned during creation;
            // isMenu true picks Ribbon_CreateConnection2 instead.
            vm.Label = isMenu ? _stringProvider.Ribbon_CreateConnection2 : _stringProvider.Ribbon_CreateConnection;
            
            return vm;
        }
    }
}
