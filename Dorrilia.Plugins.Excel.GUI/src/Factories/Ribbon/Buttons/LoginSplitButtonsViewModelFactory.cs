/*
 * Builds the login split button, whose visibility follows the signed-in user. The button starts
 * visible, and a subscription to the user stream then shows it only while the stream's latest
 * value is null.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class LoginSplitButtonsViewModelFactory : ViewModelFactoryBase<RibbonSplitButtonViewModel>
    {
        private readonly ISubject<User> _userStream;
        private readonly IScheduler _scheduler;

        public LoginSplitButtonsViewModelFactory(IReactiveMessageQueue messageQueue,
            ISubject<User> userStream,
            IScheduler scheduler)
        {
            _userStream = userStream;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonSplitButtonViewModel viewModel)
        {
            // Updates are marshalled onto the given scheduler before touching the view model. For
            // example, a null user sets IsVisible to true, and any non-null User hides the button.
            yield return _userStream.ObserveOn(_scheduler).Subscribe(user => viewModel.IsVisible = user == null);
        }

        public override Task<bool> PopulateDataAsync(RibbonSplitButtonViewModel viewModel)
        {
            // Visible until the user stream first emits.
            viewModel.IsVisible = true;
            return Task.FromResult(true);
        }

        public override RibbonSplitButtonViewModel Create()
        {
            var viewModel = new RibbonSplitButtonViewModel();
            PopulateDataAsync(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
