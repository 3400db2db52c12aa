/*
 * Builds the About ribbon button. It is always visible and enabled, and its icons and text come
 * from the providers. Its command publishes a ShowAboutDialogMessage on the message queue, leaving
 * it to whatever handles that message to show the dialog.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class AboutButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public AboutButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider, IReactiveMessageQueue messageQueue, IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        /// <summary>
        /// The button has no reactive state to follow, so it yields Disposable.Empty as a single
        /// placeholder.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.About_16;
            viewModel.Icon32 = _iconProvider.About_32;
            viewModel.Icon48 = _iconProvider.About_48;
            viewModel.Icon64 = _iconProvider.About_64;
            viewModel.Icon128 = _iconProvider.About_128;

            viewModel.Command = ReactiveCommand.Create(() =>
            {
                // Each click publishes a message with a new Guid, so every request has a distinct
                // identity.
                _messageQueue.Publish(new ShowAboutDialogMessage(Guid.NewGuid()));
            });

            viewModel.Label = _stringProvider.Ribbon_About;
            viewModel.ScreenTip = _stringProvider.Ribbon_About;
            viewModel.SuperTip = _stringProvider.Ribbon_About_ToolTip;
            return Task.FromResult(true);
        }

        /// <summary>
        /// PopulateDataAsync completes synchronously through Task.FromResult, so all properties are
        /// set before Initialise runs, even though the task is not awaited.
        /// </summary>
        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
