/*
 * Builds the ribbon button that opens the data sources dialog. Its content is fixed:
 * PopulateDataAsync sets the icons, the text and a command that publishes a
 * ShowDataSourcesDialogMessage on the message queue. InitialiseSubscriptions yields only an empty
 * disposable, because nothing on this button changes after creation. Create fills the view model,
 * calls RegisterBaseDisposables and then calls Initialise, in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    [ExcludeFromCodeCoverage]
    public class DataSourceButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IObservable<IDataSourceSettings> _dataSourceSettingsStream;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public DataSourceButtonViewModelFactory(IRibbonIconProvider iconProvider,
                                                IRibbonStringProvider stringProvider,
                                                IObservable<IDataSourceSettings> dataSourceSettingsStream,
                                                IReactiveMessageQueue messageQueue,
                                                IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _dataSourceSettingsStream = dataSourceSettingsStream;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // An iterator has to yield or end. Yielding Disposable.Empty gives the caller exactly
            // one item, and disposing that item does nothing.
            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.DataSources_16;
            viewModel.Icon32 = _iconProvider.DataSources_32;
            viewModel.Icon48 = _iconProvider.DataSources_48;
            viewModel.Icon64 = _iconProvider.DataSources_64;
            viewModel.Icon128 = _iconProvider.DataSources_128;

            // Each click publishes a new message with no payload. The command captures the queue,
            // not the view model.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new ShowDataSourcesDialogMessage()));

            viewModel.Label = _stringProvider.Ribbon_DataSource;
            // The screen tip uses a title string and the super tip uses a longer tool-tip string,
            // while the label has its own text.
            viewModel.ScreenTip = _stringProvider.Ribbon_DataSource_ToolTipTitle;
            viewModel.SuperTip = _stringProvider.Ribbon_DataSource_ToolTip;
            // The task is already completed, so Create's call that does not await it still
            // finishes all the setup before returning.
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            // Among the button factories shown, only this one calls RegisterBaseDisposables, and
            // it does so between populating and Initialise.
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);

            return viewModel;
        }
    }
}
