/*
 * Builds the ribbon view model for the settings button, whose command publishes a SettingsMessage.
 * The button starts visible but disabled. Its subscription enables it only when the add-in is
 * enabled, a user is present and a workbook is available. Create populates the view model,
 * registers the base disposables and then initialises it, in that order.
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
    public class SettingsButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly ISubject<User> _userStream;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        public SettingsButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IWorkbookTracker workbookTracker,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _userStream = userStream;
            _workbookTracker = workbookTracker;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // These are the same three inputs as the create-connection button, in a different
            // order. StartWith(false) makes the workbook source emit immediately so CombineLatest
            // is not held back, and the seeded false keeps the button disabled until a real
            // workbook event arrives.
            yield return  viewModel.WhenAnyValue(i => i.IsAddinEnabled)
                .CombineLatest(_userStream, _workbookTracker.IsWorkbookAvailableStream.StartWith(false), (isAddinEnabled, user, isWorkbook) =>
                    (isAddinEnabled, user, isWorkbook))
                .ObserveOn(_scheduler)
                .Subscribe(result =>
                {
                    // Example: with a user signed in and the add-in enabled but only the seeded
                    // false for the workbook, the result is false and the button stays disabled.
                    viewModel.IsEnabled = result.user != null && result.isAddinEnabled && result.isWorkbook;
                });
        }
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;

            viewModel.IsEnabled = false;

            viewModel.Icon32 = _iconProvider.Settings_32;
            viewModel.Icon48 = _iconProvider.Settings_48;
            viewModel.Icon64 = _iconProvider.Settings_64;
            viewModel.Icon128 = _iconProvider.Settings_128;
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new SettingsMessage());
            });
            viewModel.Label = _stringProvider.Ribbon_Settings;
            // ScreenTip takes the tool-tip title and SuperTip the longer tool-tip text.
            viewModel.ScreenTip = _stringProvider.Ribbon_Settings_ToolTipTitle;
            viewModel.SuperTip = _stringProvider.Ribbon_Settings_ToolTip;
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // The completed task returned by PopulateDataAsync means the properties are already
            // set when the disposables are registered and Initialise runs.
            PopulateDataAsync(viewModel);
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
