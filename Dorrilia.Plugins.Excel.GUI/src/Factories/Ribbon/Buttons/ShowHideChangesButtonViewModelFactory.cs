/*
 * Builds the toggle button that shows or hides a per-window changes panel. A dictionary keyed by
 * window id remembers whether each window's panel is shown; panel shown and hidden messages update
 * it, and the active-window stream reads it. From that flag the button switches between its
 * checked hide state and unchecked show state, each with its own command bound to that window id.
 * A separate subscription makes the button visible only for a writable active connection with a
 * user, and enabled when the add-in is also enabled. Label and command are set only by the two
 * state switches, not by PopulateDataAsync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using ReactiveUI;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Integrations.Common.Messages;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class ShowHideChangesButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonToggleButtonViewModel>
    {
        private readonly IConnectionSheetTracker _connectionTracker;
        private readonly IWindowTracker _windowTracker;
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IExcelConnection _excelConnection;
        private readonly ISubject<User> _userStream;
        /// <summary>
        /// Maps a window id to whether its changes panel is currently shown. The active-window
        /// subscription reads it without ObserveOn, while the message subscriptions write to it
        /// after ObserveOn(_scheduler).
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool>
            _isVisibleConcurrentDictionary = new ConcurrentDictionary<Guid, bool>();

        public ShowHideChangesButtonViewModelFactory(IRibbonIconProvider iconProvider,
            IRibbonStringProvider stringProvider,
            ISubject<User> userStream,
            IConnectionSheetTracker connectionTracker,
            IWindowTracker windowTracker,
            IExcelConnection excelConnection,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _userStream = userStream;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _connectionTracker = connectionTracker;
            _windowTracker = windowTracker;
            _excelConnection = excelConnection;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(
            RibbonToggleButtonViewModel viewModel)
        {
            yield return  _windowTracker.ActiveWindowStream
                .Subscribe(o =>
                {
                    // An active window without a value leaves the button unchanged.
                    if (o.HasValue)
                    {
                        // GetOrAdd records a window seen for the first time as not shown, so a new
                        // window gets the show state.
                        if (_isVisibleConcurrentDictionary.GetOrAdd(o.Value, _ => false))
                        {
                            SetStatusToHide(viewModel, o.Value);
                        }
                        else
                        {
                            SetStatusToShow(viewModel, o.Value);
                        }
                    }
                });
            
            yield return _messageQueue.MessageStream<OnChangesPanelShownMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    // The flag is stored for every window, but the button changes only when the
                    // message is for the active window. Another window's stored state is applied
                    // later, when the active-window stream reports that window.
                    _isVisibleConcurrentDictionary.AddOrUpdate(m.Id, true, (g, v) => true);
                    if (m.Id == _windowTracker.ActiveWindow)
                    {
                        SetStatusToHide(viewModel, m.Id);
                    }
                });
            
            yield return  _messageQueue.MessageStream<OnChangesPanelHiddenMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    // This mirrors the shown case: it records false for the window and switches to
                    // the show state only if that window is active.
                    _isVisibleConcurrentDictionary.AddOrUpdate(m.Id, false, (g, v) => false);
                    if (m.Id == _windowTracker.ActiveWindow)
                    {
                        SetStatusToShow(viewModel, m.Id);
                    }
                });
            
            yield return _connectionTracker.ConnectionSheetTrackerViewModel
                .WhenAnyValue(i => i.ActiveConnection)
                .CombineLatest(
                    _userStream, viewModel.WhenAnyValue(i => i.IsAddinEnabled), (connection, user, isAddinEnabled) =>
                        (connection, user, isAddinEnabled))
                .ObserveOn(_scheduler)
                .Subscribe(result =>
                {
                    // Visibility needs a writable active connection and a user, and enabling also
                    // needs the add-in enabled. With the add-in off, the button stays visible but
                    // disabled. The null check comes before IsWritable, so short-circuiting avoids
                    // reading it from a missing connection.
                    viewModel.IsEnabled = result.connection != null && result.user != null &&
                                          result.connection.IsWritable && result.isAddinEnabled;
                    
                    viewModel.IsVisible = result.connection != null && result.user != null &&
                                          result.connection.IsWritable;
                });
        }
        
        /// <summary>
        /// The checked state means the panel is shown. The command captures windowGuid, so a click
        /// hides the panel of the window that was active when this state was set. Each call
        /// replaces the previous command.
        /// </summary>
        private void SetStatusToHide(RibbonToggleButtonViewModel viewModel, Guid windowGuid)
        {
            viewModel.IsChecked = true;
            viewModel.Label = _stringProvider.Ribbon_SendAndRefresh;
            viewModel.ScreenTip = _stringProvider.Ribbon_HideChanges_ToolTip;
            viewModel.SuperTip = _stringProvider.Ribbon_SendAndRefresh_ToolTip;
            viewModel.Icon32 = _iconProvider.SendAndRefresh_32;
            viewModel.Icon48 = _iconProvider.SendAndRefresh_48;
            viewModel.Icon64 = _iconProvider.SendAndRefresh_64;
            viewModel.Icon128 = _iconProvider.SendAndRefresh_128;
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                _messageQueue.Publish(new HideChangesViewMessage(windowGuid));
            });
        }

        /// <summary>
        /// In the unchecked state, the cell-editing check runs at click time rather than when the
        /// state is set. While a cell is being edited, a message box message is published instead
        /// of ShowChangesViewMessage.
        /// </summary>
        private void SetStatusToShow(RibbonToggleButtonViewModel viewModel, Guid windowGuid)
        {
            viewModel.IsChecked = false;
            viewModel.Label = _stringProvider.Ribbon_SendAndRefresh;
            viewModel.ScreenTip = _stringProvider.Ribbon_ShowChanges_ToolTip;
            // Only ScreenTip and IsChecked, plus the command, differ between the two states; the
            // label, super tip and icons are the same.
            viewModel.SuperTip = _stringProvider.Ribbon_SendAndRefresh_ToolTip;
            viewModel.Icon32 = _iconProvider.SendAndRefresh_32;
            viewModel.Icon48 = _iconProvider.SendAndRefresh_48;
            viewModel.Icon64 = _iconProvider.SendAndRefresh_64;
            viewModel.Icon128 = _iconProvider.SendAndRefresh_128;
            viewModel.Command = ReactiveCommand.Create(() =>
            {
                if (_excelConnection.IsEditing)
                {
                    _messageQueue.Publish(new ShowDorriliaMessageBoxMessage(_stringProvider.MessageDlg_StopCellEditing));
                    return;
                }

                _messageQueue.Publish(new ShowChangesViewMessage(windowGuid));
            });
        }

        public override Task<bool> PopulateDataAsync(RibbonToggleButtonViewModel viewModel)
        {
            // The button is hidden and disabled until the connection subscription emits. No label
            // or command is set here, so they appear only once an active-window value or a panel
            // message switches the state.
            viewModel.IsVisible = false;
            
            viewModel.IsEnabled = false;

            viewModel.Icon32 = _iconProvider.SendAndRefresh_32;
            viewModel.Icon48 = _iconProvider.SendAndRefresh_48;
            viewModel.Icon64 = _iconProvider.SendAndRefresh_64;
            viewModel.Icon128 = _iconProvider.SendAndRefresh_128;
            return Task.FromResult(true);
        }

        public override RibbonToggleButtonViewModel Create()
        {
            var viewModel = new RibbonToggleButtonViewModel();
            // PopulateDataAsync completes synchronously, so the hidden, disabled defaults are in
            // place before the base disposables are registered and Initialise runs.
            PopulateDataAsync(viewModel);
            RegisterBaseDisposables(viewModel);
            Initialise(viewModel);
            return viewModel;
        }
    }
}
