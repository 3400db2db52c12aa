/*
 * Drives the What's New ribbon menu, whose notification flag is the OR of two sub-item flags. The
 * first flag follows CheckForUpdatesNotificationChangedMessage from a stateful message stream. The
 * second follows WhatsNewNotificationChangedMessage, which the What's New button factory in this
 * document publishes whenever its own flag changes. Each update recomputes HasNotification, and a
 * subscription on that flag switches the menu between plain and notification icons. Create builds
 * a fresh RibbonMenuViewModel, fills it, and then passes it to Initialise; the menu has no command
 * of its own.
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
    /// <summary>
    /// The Whats New Menu view model factory.
    /// </summary>
    public class WhatsNewMenuViewModelFactory : RibbonButtonViewModelFactoryBase<RibbonMenuViewModel>
    {
        #region Private variables
        private readonly IRibbonIconProvider _iconProvider;
        private readonly IRibbonStringProvider _stringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _scheduler;
        #endregion

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="iconProvider"></param>
        /// <param name="stringProvider"></param>
        /// <param name="messageQueue"></param>
        /// <param name="scheduler"></param>
        public WhatsNewMenuViewModelFactory(
            IRibbonIconProvider iconProvider, IRibbonStringProvider stringProvider, IReactiveMessageQueue messageQueue,
            IScheduler scheduler) : base(messageQueue, scheduler)
        {
            _iconProvider = iconProvider;
            _stringProvider = stringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
        }

        #region Methods
        /// <summary>
        /// Method to initialise subscriptions specific to this button.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(RibbonMenuViewModel viewModel)
        {
            // Reacts to the current value and to each change of the combined flag, including
            // changes made by the two subscriptions below.
            yield return viewModel.WhenAnyValue(i => i.HasNotification)
                .ObserveOn(_scheduler)
                .Subscribe(_ =>
                {
                    if (viewModel.HasNotification)
                    {
                        // Notification icons are shown while either sub-item has a notification.
                        viewModel.Icon16 = _iconProvider.WhatsNewMenuNotification_16;
                        viewModel.Icon32 = _iconProvider.WhatsNewMenuNotification_32;
                        viewModel.Icon48 = _iconProvider.WhatsNewMenuNotification_48;
                        viewModel.Icon64 = _iconProvider.WhatsNewMenuNotification_64;
                        viewModel.Icon128 = _iconProvider.WhatsNewMenuNotification_128;
                    }
                    else
                    {
                        viewModel.Icon16 = _iconProvider.WhatsNewMenu_16;
                        viewModel.Icon32 = _iconProvider.WhatsNewMenu_32;
                        viewModel.Icon48 = _iconProvider.WhatsNewMenu_48;
                        viewModel.Icon64 = _iconProvider.WhatsNewMenu_64;
                        viewModel.Icon128 = _iconProvider.WhatsNewMenu_128;
                    }
                });

            // Sub-item flag 1 comes from this stream; the other flag is read as it stands, so a
            // message here can only change the first half of the OR.
            yield return _messageQueue.StatefulMessageStream<CheckForUpdatesNotificationChangedMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    viewModel.HasSubMenuItemNotification1 = m.HasNotification;
                    // Both flags are checked, not just the one that changed. For example, if flag
                    // 1 becomes false while flag 2 is true, HasNotification stays true, and it
                    // turns false only when both are false.
                    if (viewModel.HasSubMenuItemNotification1 || viewModel.HasSubMenuItemNotification2)
                    {
                        viewModel.HasNotification = true;
                    }
                    else
                    {
                        viewModel.HasNotification = false;
                    }
                });

            // Sub-item flag 2 follows the What's New button's announced state, so clicking that
            // button clears this half.
            yield return _messageQueue.MessageStream<WhatsNewNotificationChangedMessage>()
                .ObserveOn(_scheduler)
                .Subscribe(m =>
                {
                    viewModel.HasSubMenuItemNotification2 = m.HasNotification;
                    // Same combination rule as above. For example, if flag 1 is false and flag 2
                    // becomes true, the result is true; if flag 2 then becomes false, the result
                    // is false.
                    if (viewModel.HasSubMenuItemNotification1 || viewModel.HasSubMenuItemNotification2)
                    {
                        viewModel.HasNotification = true;
                    }
                    else
                    {
                        viewModel.HasNotification = false;
                    }
                });
        }

        /// <summary>
        /// Method to populate the data for the Whats New Menu ribbon button.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public override Task<bool> PopulateDataAsync(RibbonMenuViewModel viewModel)
        {
            viewModel.IsVisible = true;
            viewModel.IsEnabled = true;

            // Plain menu icons are the default; the HasNotification subscription replaces them
            // only when a sub-item flag is set.
            viewModel.Icon16 = _iconProvider.WhatsNewMenu_16;
            viewModel.Icon32 = _iconProvider.WhatsNewMenu_32;
            viewModel.Icon48 = _iconProvider.WhatsNewMenu_48;
            viewModel.Icon64 = _iconProvider.WhatsNewMenu_64;
            viewModel.Icon128 = _iconProvider.WhatsNewMenu_128;

            viewModel.Label = _stringProvider.Ribbon_WhatsNewMenu;
            // The screen tip repeats the label, while the super tip uses the menu's own tooltip
            // text.
            viewModel.ScreenTip = _stringProvider.Ribbon_WhatsNewMenu;
            viewModel.SuperTip = _stringProvider.Ribbon_WhatsNewMenu_ToolTip;

            // Completes synchronously with true, because every property above is set before
            // returning.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Method to create the Whats New Menu button view model.
        /// </summary>
        /// <returns></returns>
        public override RibbonMenuViewModel Create()
        {
            var viewModel = new RibbonMenuViewModel();
            // Not awaited; the menu is still fully filled here because PopulateDataAsync has no
            // asynchronous step.
            this.PopulateDataAsync(viewModel);
            // Initialise runs on the filled menu, so its subscriptions start from the plain icons
            // set above.
            Initialise(viewModel);
            return viewModel;
        }
        #endregion
    }
}
