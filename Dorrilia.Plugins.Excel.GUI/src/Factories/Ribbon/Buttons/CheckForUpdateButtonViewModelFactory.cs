/*
 * Builds the ribbon button for checking for updates and keeps it in step with messages on the
 * shared reactive message queue. Create fills the view model with fixed values through
 * PopulateDataAsync and then hands it to Initialise. InitialiseSubscriptions wires four streams
 * that update the icons, the enabled state, the super tip and the notification flag. Clicking the
 * button publishes three messages, and two of them are message types this factory itself
 * subscribes to, so the button's own state is reset through those subscriptions. Every view-model
 * change made from a stream is moved onto the injected scheduler with ObserveOn.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.ViewModels.BaseClasses;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons
{
    public class CheckForUpdateButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;

        public CheckForUpdateButtonViewModelFactory(IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider,
                                                    IReactiveMessageQueue messageQueue, IScheduler scheduler)
            : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        /// <summary>
        /// The method is an iterator, so each subscription is made only when the caller enumerates
        /// up to its yield, and each yielded disposable ends that subscription. Every lambda
        /// captures this one view model. The last two streams only write HasNotification, which in
        /// turn drives the icon subscription that comes first.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            //// Update the button icons based on whether/not there is an update notification
            yield return viewModel.WhenAnyValue(i => i.HasNotification)
                                  .ObserveOn(_scheduler)
                                  .Subscribe(o =>
                                             {
                                                 // WhenAnyValue emits the current HasNotification as
                                                 // soon as it is subscribed, so this branch also runs
                                                 // once at the start. True picks the five
                                                 // notification icon sizes, and false restores the
                                                 // plain icons that PopulateDataAsync set.
                                                 if (viewModel.HasNotification)
                                                 {
                                                     viewModel.Icon16 = _iconProvider.CheckForUpdateNotification_16;
                                                     viewModel.Icon32 = _iconProvider.CheckForUpdateNotification_32;
                                                     viewModel.Icon48 = _iconProvider.CheckForUpdateNotification_48;
                                                     viewModel.Icon64 = _iconProvider.CheckForUpdateNotification_64;
                                                     viewModel.Icon128 = _iconProvider.CheckForUpdateNotification_128;
                                                 }
                                                 else
                                                 {
                                                     viewModel.Icon16 = _iconProvider.CheckForUpdate_16;
                                                     viewModel.Icon32 = _iconProvider.CheckForUpdate_32;
                                                     viewModel.Icon48 = _iconProvider.CheckForUpdate_48;
                                                     viewModel.Icon64 = _iconProvider.CheckForUpdate_64;
                                                     viewModel.Icon128 = _iconProvider.CheckForUpdate_128;
                                                 }
                                             });

            //// Monitor the Disable update check notifications
            yield return _messageQueue.StatefulMessageStream<DisabledCheckForUpdatesMessage>()
                                      .ObserveOn(_scheduler)
                                      .Subscribe(m =>
                                                 {
                                                     // The button and its tip follow one flag. A message
                                                     // with DisabledUpdatesCheck true disables the button
                                                     // and shows the updates-disabled tip, while false
                                                     // enables it and puts back the plain updates text.
                                                     viewModel.IsEnabled = !m.DisabledUpdatesCheck;
                                                     viewModel.SuperTip = m.DisabledUpdatesCheck
                                                                              ? _stringProvider.Ribbon_UpdatesDisabled_ToolTip
                                                                              : _stringProvider.Ribbon_Updates;
                                                 });

            //// Monitor the state of the notification
            yield return _messageQueue.StatefulMessageStream<CheckForUpdatesNotificationChangedMessage>()
                                      .ObserveOn(_scheduler)
                                      .Subscribe(m => { viewModel.HasNotification = m.HasNotification; });

            //// Add-in has been updated, remove the notification if it was there
            yield return _messageQueue.MessageStream<UpdateAddinAfterCloseMessage>()
                                      .ObserveOn(_scheduler)
                                      .Subscribe(m => { viewModel.HasNotification = false; });
        }


        /// <inheritdoc />
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            // The starting values are visible, enabled and plain icons, which match the false
            // branch of the icon subscription.
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            viewModel.Icon16 = _iconProvider.CheckForUpdate_16;
            viewModel.Icon32 = _iconProvider.CheckForUpdate_32;
            viewModel.Icon48 = _iconProvider.CheckForUpdate_48;
            viewModel.Icon64 = _iconProvider.CheckForUpdate_64;
            viewModel.Icon128 = _iconProvider.CheckForUpdate_128;

            // A click clears the notification state, asks for an update check and re-enables
            // checking, in that order. The first and third messages are the stateful types
            // listened to above, so the icons, enabled state and super tip change through those
            // subscriptions rather than being set here.
            viewModel.Command = ReactiveCommand.Create(() =>
                                                       {
                                                           _messageQueue.PublishStateful(new CheckForUpdatesNotificationChangedMessage(false));
                                                           _messageQueue.Publish(new CheckForUpdatesMessage(true));
                                                           _messageQueue.PublishStateful(new DisabledCheckForUpdatesMessage(false));
                                                       });

            viewModel.Label = _stringProvider.Ribbon_Updates;
            viewModel.ScreenTip = _stringProvider.Ribbon_Updates;
            viewModel.SuperTip = _stringProvider.Ribbon_Updates;

            // All the work above is synchronous, so the task is already complete with true when it
            // is returned, and Create can call this method without awaiting it.
            return Task.FromResult(true);
        }

        public override RibbonButtonViewModel Create()
        {
            var viewModel = new RibbonButtonViewModel();
            // Populating comes before Initialise, so Initialise always receives a view model that
            // is already filled.
            PopulateDataAsync(viewModel);
            Initialise(viewModel);

            return viewModel;
        }
    }
}
