/*
 * Drives the What's New ribbon button, whose icons follow a HasNotification flag. Create seeds
 * that flag from the notification provider after the base has built the view model. A subscription
 * on the flag swaps between plain and notification icon sets and publishes a
 * WhatsNewNotificationChangedMessage, which the menu factory in this document feeds into its own
 * flag. Clicking publishes a WhatsNewMessage, and a second subscription clears the flag when that
 * message arrives, so one click restores the plain icons and tells listeners that the notification
 * is gone.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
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
    /// <summary>
    /// The Whats New Button view model factory.
    /// </summary>
    public class WhatsNewButtonViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonButtonViewModel>
    {
        #region Private variables
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        /// <summary>
        /// Supplies the starting notification state that Create reads.
        /// </summary>
        private readonly IWhatsNewNotificationProvider _whatsNewNotificationProvider;
        #endregion

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="iconProvider"></param>
        /// <param name="stringProvider"></param>
        /// <param name="messageQueue"></param>
        /// <param name="scheduler"></param>
        /// <param name="whatsNewNotificationProvider"></param>
        public WhatsNewButtonViewModelFactory(
            IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider, IReactiveMessageQueue messageQueue,
            IScheduler scheduler, IWhatsNewNotificationProvider whatsNewNotificationProvider) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _whatsNewNotificationProvider = whatsNewNotificationProvider;
        }

        #region Methods
        /// <summary>
        /// Method to initialise subscriptions specific to this button.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonButtonViewModel viewModel)
        {
            // WhenAnyValue emits the current value on subscription as well as on each later
            // change, so the icons and the published state stay in step with the flag from the
            // start.
            yield return viewModel.WhenAnyValue(i => i.HasNotification)
                .ObserveOn(_scheduler)
                .Subscribe(_ =>
                {
                    if (viewModel.HasNotification)
                    {
                        viewModel.Icon16 = _iconProvider.WhatsNewNotification_16;
                        viewModel.Icon32 = _iconProvider.WhatsNewNotification_32;
                        viewModel.Icon48 = _iconProvider.WhatsNewNotification_48;
                        viewModel.Icon64 = _iconProvider.WhatsNewNotification_64;
                        viewModel.Icon128 = _iconProvider.WhatsNewNotification_128;
                    }
                    else
                    {
                        viewModel.Icon16 = _iconProvider.WhatsNew_16;
                        viewModel.Icon32 = _iconProvider.WhatsNew_32;
                        viewModel.Icon48 = _iconProvider.WhatsNew_48;
                        viewModel.Icon64 = _iconProvider.WhatsNew_64;
                        viewModel.Icon128 = _iconProvider.WhatsNew_128;
                    }

                    // Published for false as well as true, so the menu can drop its marker when
                    // this button clears.
                    _messageQueue.Publish(new WhatsNewNotificationChangedMessage(viewModel.HasNotification));
                });

            // For example, a click makes the command publish WhatsNewMessage, this sets
            // HasNotification to false, and the first subscription then restores the WhatsNew
            // icons and publishes WhatsNewNotificationChangedMessage(false).
            yield return _messageQueue.MessageStream<WhatsNewMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m => viewModel.HasNotification = false);
        }

        /// <summary>
        /// Method to populate the data for the Whats New ribbon button.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public override Task<bool> PopulateDataAsync(RibbonButtonViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            // Starts with the plain icons; the HasNotification subscription replaces them when the
            // flag is true.
            viewModel.Icon16 = _iconProvider.WhatsNew_16;
            viewModel.Icon32 = _iconProvider.WhatsNew_32;
            viewModel.Icon48 = _iconProvider.WhatsNew_48;
            viewModel.Icon64 = _iconProvider.WhatsNew_64;
            viewModel.Icon128 = _iconProvider.WhatsNew_128;
            // The command only publishes WhatsNewMessage; through the second subscription, that
            // same message also clears this button's own notification.
            viewModel.Command = ReactiveCommand.Create(() => _messageQueue.Publish(new WhatsNewMessage()));

            viewModel.Label = _stringProvider.Ribbon_WhatsNew;
            // The screen tip reuses the label text, while the super tip uses separate tooltip
            // text.
            viewModel.ScreenTip = _stringProvider.Ribbon_WhatsNew;
            viewModel.SuperTip = _stringProvider.Ribbon_WhatsNew_ToolTip;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Method to create the Whats New Ribbon button view model.
        /// </summary>
        /// <returns></returns>
        public override RibbonButtonViewModel Create()
        {
            // Uses base.Create, unlike the other factories in this document, which build the view
            // model directly.
            var viewModel = base.Create();
            // The flag is assigned after creation; once the HasNotification subscription is
            // active, a true value swaps in the notification icons and publishes the changed
            // message.
            viewModel.HasNotification = _whatsNewNotificationProvider.HasWhatsNewNotification;
            return viewModel;
        }
        #endregion
    }
}
