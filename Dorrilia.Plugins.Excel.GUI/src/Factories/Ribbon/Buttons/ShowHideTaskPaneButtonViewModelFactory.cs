/*
 * Builds the ribbon button that shows or hides the add-in's Excel task pane. One subscription
 * enables the button only when a workbook is available and the add-in is enabled. A second swaps
 * its icons, label and tips between the show and hide variants whenever the pane's visibility or
 * the active window changes. Clicking runs Toggle, which flips the pane through the task pane
 * manager and leaves the button's appearance to that second subscription. Create sets up the
 * subscriptions before populating the defaults.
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
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class ShowHideTaskPaneButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IExcelTaskPaneManager _excelTaskPaneManager;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly IWindowTracker _windowTracker;

        public ShowHideTaskPaneButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            IExcelTaskPaneManager excelTaskPaneManager,
            IWorkbookTracker workbookTracker,
            IWindowTracker windowTracker) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _excelTaskPaneManager = excelTaskPaneManager;
            _workbookTracker = workbookTracker;
            _windowTracker = windowTracker;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // StartWith(false) gives CombineLatest a workbook value at once, and WhenAnyValue
            // supplies the add-in flag on subscription. The enabled state is therefore worked out
            // immediately and stays false until the tracker reports an available workbook.
            yield return _workbookTracker
                .IsWorkbookAvailableStream
                .StartWith(false)
                .CombineLatest(viewModel
                    .WhenAnyValue(x => x.IsAddinEnabled),
                    (isWorkbookAvailable, isAddinEnabled) => (isWorkbookAvailable, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(
                    result =>
                    {
                        viewModel.IsEnabled = result.Item1 && result.Item2;
                    });

            // The combined values are ignored; each emission from either stream only triggers a
            // fresh read of the manager's IsVisible property. Both streams are seeded with
            // StartWith, so the handler runs once right away. A change of active window also
            // re-reads visibility, even when the visibility stream itself stays quiet.
            yield return _excelTaskPaneManager
                .IsVisibleStream
                .StartWith(false)
                .CombineLatest(
                    _windowTracker.ActiveWindowStream
                        .StartWith(new Guid?(Guid.Empty)),
                    (b, w) => (b, w))
                .ObserveOn(_scheduler)
                .Subscribe(
                    _ =>
                    {
                        if (_excelTaskPaneManager.IsVisible)
                        {
                            SetStatusToHide(viewModel);
                        }
                        else
                        {
                            SetStatusToShow(viewModel);
                        }
                    });
        }

        private void SetStatusToHide(RibbonButtonViewModel viewModel)
        {
            viewModel.Icon32 = _iconProvider.HideToolbar_32;
            viewModel.Icon48 = _iconProvider.HideToolbar_48;
            viewModel.Icon64 = _iconProvider.HideToolbar_64;
            viewModel.Icon128 = _iconProvider.HideToolbar_128;
            viewModel.Label = _stringProvider.Ribbon_HideToolbar;
            viewModel.ScreenTip = _stringProvider.Ribbon_HideToolbar;
            viewModel.SuperTip = _stringProvider.Ribbon_HideToolbar_ToolTip;
        }

        private void SetStatusToShow(RibbonButtonViewModel viewModel)
        {
            viewModel.Icon32 = _iconProvider.ShowToolbar_32;
            viewModel.Icon48 = _iconProvider.ShowToolbar_48;
            viewModel.Icon64 = _iconProvider.ShowToolbar_64;
            viewModel.Icon128 = _iconProvider.ShowToolbar_128;
            viewModel.Label = _stringProvider.Ribbon_ShowToolbar;
            viewModel.ScreenTip = _stringProvider.Ribbon_ShowToolbar;
            viewModel.SuperTip = _stringProvider.Ribbon_ShowToolbar_ToolTip;
        }

        public void Toggle(RibbonButtonViewModel viewModel)
        {
            // Toggle does not touch the view model. The button's icons and text change only when
            // the manager's visibility stream or the active window stream emits afterwards.
            if (_excelTaskPaneManager.IsVisible)
            {
                _excelTaskPaneManager.Hide();
            }
            else
            {
                _excelTaskPaneManager.Show();
            }
        }
        
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = false;

            viewModel.Command = ReactiveCommand.Create(() => Toggle(viewModel));
            
            viewModel.ScreenTip = _stringProvider.Ribbon_ShowHideToolbar_ToolTip;
            viewModel.SuperTip = _stringProvider.Ribbon_ShowHideToolbar_ToolTipTitle;
            // SetStatusToShow runs last, so its tip strings replace the two set just above and the
            // button starts in the show state.
            SetStatusToShow(viewModel);

            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var ribbonCommandViewModel = new RibbonButtonViewModel();

            // Here the subscriptions are set up before PopulateDataAsync, the opposite of the
            // other button factories. The defaults it writes, such as IsEnabled false and the
            // show-state text, overwrite anything a subscription callback has already written.
            // Callbacks the scheduler delivers later set these values again.
            RegisterBaseDisposables(ribbonCommandViewModel);
            Initialise(ribbonCommandViewModel);

            PopulateDataAsync(ribbonCommandViewModel);
            return ribbonCommandViewModel;
        }
    }
}
