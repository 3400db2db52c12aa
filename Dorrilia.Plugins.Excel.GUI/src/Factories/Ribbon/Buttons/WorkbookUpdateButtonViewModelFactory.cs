/*
 * Builds the ribbon button that offers to upgrade the active workbook. The button starts hidden
 * and is shown when that workbook's detected version is older than the current connection version.
 * Three streams drive its visibility: workbook availability can only hide it, each change of
 * active workbook runs an asynchronous version check that sets visibility and the command, and a
 * WorkbookUpdateNotificationChangedMessage sets visibility directly. Whichever update runs last on
 * the scheduler decides what the user sees. PopulateDataAsync assigns no command, so a command
 * exists only after a check has found an older version.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using Dorrilia.Spreadsheet.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class WorkbookUpdateButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly IWorkbookVersionDetector _workbookVersionDetector;
        private readonly ICurrentConnectionVersionProvider _currentConnectionVersionProvider;

        public WorkbookUpdateButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                                    IReactiveMessageQueue messageQueue, IScheduler scheduler, IWorkbookTracker workbookTracker,
                                                    IWorkbookVersionDetector workbookVersionDetector, ICurrentConnectionVersionProvider currentConnectionVersionProvider)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _workbookTracker = workbookTracker;
            _workbookVersionDetector = workbookVersionDetector;
            _currentConnectionVersionProvider = currentConnectionVersionProvider;
        }

        protected override IEnumerable<System.IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // StartWith(false) makes the first value false, so the button is hidden as soon as
            // this subscribes, before any real value arrives. True values are ignored here, which
            // leaves showing the button to the version check.
            yield return _workbookTracker.IsWorkbookAvailableStream.StartWith(false).ObserveOn(_scheduler).Subscribe(result =>
                                                                                                                     {
                                                                                                                         if (!result)
                                                                                                                             viewModel.IsVisible = result;
                                                                                                                     });
            // An async void lambda: Subscribe does not await it, so several version checks can run
            // at once when the active workbook changes quickly. Only the check for the most recent
            // active workbook is allowed to set visibility and the command.
            var latestCheck = 0;
            // This stream has no ObserveOn, so the check and its await run wherever the stream and
            // the detector continue. Only the final view-model update is sent through
            // _scheduler.Schedule.
            yield return _workbookTracker.ActiveWorkbookProxyStream.Subscribe(async o =>
                                                                              {
                                                                                  // Example: workbooks A and then B become active,
                                                                                  // giving checks 1 and 2. If A's check finishes last,
                                                                                  // its scheduled action compares 1 with 2 and leaves
                                                                                  // B's result in place.
                                                                                  var check = System.Threading.Interlocked.Increment(ref latestCheck);
                                                                                  var isVisible = false;
                                                                                  // A null workbook, a missing detector or a failed
                                                                                  // detection all leave isVisible false, which hides
                                                                                  // the button.
                                                                                  if (o != null && _workbookVersionDetector != null)
                                                                                  {
                                                                                      var result = await _workbookVersionDetector.TryGetVersionAsync(o);
                                                                                      // Example: a detected version of 3 against a current
                                                                                      // version of 4 gives true and shows the button,
                                                                                      // while an equal or newer version hides it.
                                                                                      if (result.TryGetValue(out var version))
                                                                                          isVisible = version < _currentConnectionVersionProvider.CurrentVersion;
                                                                                  }

                                                                                  // The latest-check test sits inside the scheduled
                                                                                  // action, so it is made on the scheduler at the
                                                                                  // moment the view model would change, not when the
                                                                                  // detection finished.
                                                                                  _scheduler.Schedule(() =>
                                                                                                      {
                                                                                                          if (check != System.Threading.Volatile.Read(ref latestCheck))
                                                                                                              return;
                                                                                                          viewModel.IsVisible = isVisible;
                                                                                                          // The command is rebuilt only when the button is
                                                                                                          // visible, and it captures this workbook o, so the
                                                                                                          // upgrade message names the workbook that was
                                                                                                          // checked and each click gets a new Guid. When the
                                                                                                          // button is hidden, the earlier command stays but is
                                                                                                          // not shown.
                                                                                                          if (isVisible)
                                                                                                              viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new ShowWorkbookUpgradeMessage(System.Guid.NewGuid(), o)));
                                                                                                      });
                                                                              });


            // Unlike the availability stream, this message can show the button as well as hide it,
            // whatever the version check last decided.
            yield return _messageQueue.MessageStream<WorkbookUpdateNotificationChangedMessage>()
                                      .ObserveOn(_scheduler)
                                      .Subscribe(m => viewModel.IsVisible = m.State);
        }

        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            // The button is hidden until a check or a message shows it. No command is set here,
            // because the version check assigns one.
            viewModel.IsVisible = false;
            viewModel.IsEnabled = true;
            viewModel.Icon16 = _iconProvider.WorkbookUpdateNotification_16;
            viewModel.Icon32 = _iconProvider.WorkbookUpdateNotification_32;
            viewModel.Icon48 = _iconProvider.WorkbookUpdateNotification_48;
            viewModel.Icon64 = _iconProvider.WorkbookUpdateNotification_64;
            viewModel.Icon128 = _iconProvider.WorkbookUpdateNotification_128;
            viewModel.Label = _stringProvider.Ribbon_WorkbookUpdate;
            viewModel.ScreenTip = _stringProvider.Ribbon_WorkbookUpdate;
            viewModel.SuperTip = _stringProvider.Ribbon_WorkbookUpdate_ToolTip;
            // The task is already complete, so Create's call that does not await it has finished
            // all this setup before Initialise runs.
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            PopulateDataAsync(viewModel);
            Initialise(viewModel);

            return viewModel;
        }
    }
}
