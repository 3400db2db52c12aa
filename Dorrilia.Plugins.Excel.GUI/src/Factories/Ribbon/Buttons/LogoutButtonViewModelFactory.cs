/*
 * Builds the ribbon sign-out button, which publishes a TryLogoutMessage when clicked.
 * PopulateDataAsync sets only the signed-in icons and the command, and starts the button hidden
 * and disabled. All text comes from the subscription, which shows and enables the button only
 * while a user is signed in and puts that user's forename into its label.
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
    public class LogoutButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public LogoutButtonViewModelFactory(IRibbonIconProvider iconProvider,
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
            // StartWith(null) makes the handler run once straight after subscribing, so the label
            // and tips are filled in even before any user has been pushed.
            yield return _userStream
                .StartWith((User) null)
                .ObserveOn(_scheduler)
                .Subscribe(
                    user =>
                    {
                        viewModel.IsVisible = user != null;
                        viewModel.IsEnabled = user != null;
                        // The localised string is used as a format pattern, with the forename as
                        // its only argument. With no user, the fixed "Sign Out" text is used
                        // instead, which also avoids reading Forename from null.
                        viewModel.Label = user == null ? "Sign Out" : string.Format(_stringProvider.Ribbon_LogOutBtn, user.Forename);
                        viewModel.ScreenTip = user == null ? "Sign Out" : string.Format(_stringProvider.Ribbon_LogOutBtn, user.Forename);
                        viewModel.SuperTip = _stringProvider.Ribbon_LogOutBtn_ToolTip;
                    });
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = false;
            viewModel.IsEnabled = false;
            viewModel.Icon32 = _iconProvider.LoggedIn_32;
            viewModel.Icon48 = _iconProvider.LoggedIn_48;
            viewModel.Icon64 = _iconProvider.LoggedIn_64;
            viewModel.Icon128 = _iconProvider.LoggedIn_128;

            // The icons stay the signed-in set at all times; only text, visibility and enabling
            // change with the user.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new TryLogoutMessage()));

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
