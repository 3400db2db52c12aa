/*
 * Builds the ribbon sign-in button, which publishes a TryLoginMessage on the message queue when
 * clicked. PopulateDataAsync sets its icons, text and command and leaves it visible and enabled.
 * The subscription then hides the button whenever a user is signed in and shows it again when the
 * user stream pushes null. Create populates the view model before wiring the subscription.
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
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class LoginButtonsViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public LoginButtonsViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _userStream = userStream;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // Only visibility follows the user; IsEnabled stays true throughout. Until the user
            // stream first emits, the button keeps the visible state set in PopulateDataAsync.
            // ObserveOn makes the property change on the given scheduler rather than on whichever
            // thread pushed the user.
            yield return _userStream
                .ObserveOn(_scheduler)
                .Subscribe(user => viewModel.IsVisible = user == null);
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;
            viewModel.Icon32 = _iconProvider.Login_32;
            viewModel.Icon48 = _iconProvider.Login_48;
            viewModel.Icon64 = _iconProvider.Login_64;
            viewModel.Icon128 = _iconProvider.Login_128;

            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new TryLoginMessage()));

            viewModel.Label = _stringProvider.Ribbon_LoginBtn;
            // Label and ScreenTip share the same string.
            viewModel.ScreenTip = _stringProvider.Ribbon_LoginBtn;
            viewModel.SuperTip = _stringProvider.Ribbon_LoginBtn_ToolTip;

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var loginStatusButtonViewModel = new RibbonButtonViewModel();

            PopulateDataAsync(loginStatusButtonViewModel);

            RegisterBaseDisposables(loginStatusButtonViewModel);
            Initialise(loginStatusButtonViewModel);

            return loginStatusButtonViewModel;
        }
    }
}
