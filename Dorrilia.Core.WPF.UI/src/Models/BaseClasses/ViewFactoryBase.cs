/*
 * Turns view-creation messages from the reactive message queue into dialog window requests. The
 * constructor subscribes CreateView to both the plain and the stateful ICreateViewMessage streams,
 * observed on the given scheduler, and CreateView picks a builder by message type. Each builder
 * makes a view model, in all but the remap case hooks a one-shot subscription that turns a
 * matching CloseMessageDialogMessage into a CloseDialogWindowMessage, then publishes a
 * CreateDialogWindowMessage whose factory builds the control later. The queue and scheduler are
 * shared by every subscription and by the controllers and controls created here.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Dorrilia.Core.WPF.UI.Controls;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Core.WPF.UI.Messages;
using Dorrilia.Core.WPF.UI.Views;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Authentication.UI.ViewModels;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Controllers;
using Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Views;
using IViewModelFactoryFacade = Dorrilia.Core.WPF.UI.Interfaces.IViewModelFactoryFacade;

namespace Dorrilia.Core.WPF.UI.Models.BaseClasses
{
    public abstract class ViewFactoryBase : IViewFactory
    {
        #region Fields
        protected readonly ConcurrentDictionary<(Guid WindowGuid, int ControlHashCode), Guid> WindowControlsDictionary =
            new ConcurrentDictionary<(Guid WindowGuid, int ControlHashCode), Guid>();

        protected readonly IViewModelFactoryFacade ViewModelFactoryFacade;
        /// <summary>
        /// Used here only for the WebView2 configuration provider handed to each WebView2Host.
        /// </summary>
        private readonly IViewFactoryFacade _viewFactoryFacade;
        protected readonly ILoggingFactory LoggingFactory;
        protected readonly IReactiveMessageQueue MessageQueue;
        protected readonly IScheduler Scheduler;
        #endregion

        #region Creator
        protected ViewFactoryBase(IViewModelFactoryFacade viewModelFactoryFacade,
                                  IViewFactoryFacade viewFactoryFacade,
                                  ILoggingFactory loggingFactory,
                                  IReactiveMessageQueue messageQueue,
                                  IScheduler scheduler)
        {
            ViewModelFactoryFacade = viewModelFactoryFacade;
            _viewFactoryFacade = viewFactoryFacade;
            LoggingFactory = loggingFactory;

            // Only the queue and scheduler are checked for null, before any subscription is made;
            // the other dependencies are stored as given and fail only when a builder uses them.
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            Scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));

            // Subscriptions
            MessageQueue.MessageStream<ICreateViewMessage>()
                        .ObserveOn(scheduler)
                        .Subscribe(CreateView);

            // The returned subscriptions are not stored, so this class never unsubscribes from
            // either stream.
            MessageQueue.StatefulMessageStream<ICreateViewMessage>()
                        .ObserveOn(scheduler)
                        .Subscribe(CreateView);
        }
        #endregion

        #region Methods
        /// <summary>
        /// A subclass can override this to handle further types; the patterns are tried in order,
        /// the first match wins, and a message matching none is ignored.
        /// </summary>
        public virtual void CreateView(ICreateViewMessage message)
        {
            switch (message)
            {
                case ShowRemapConnectionsDialogMessage showRemapConnectionsDialogMessage:
                    CreateRemapConnectionsDialog(showRemapConnectionsDialogMessage);
                    break;

                case IShowMessageDialogMessage showMessageDialog:
                    CreateMessageDialog(showMessageDialog);
                    break;

                case TryUniversalLoginMessage universalLoginMessage:
                    CreateUniversalLoginDialog(universalLoginMessage);
                    break;

                case TryUniversalLogoutMessage universalLogoutMessage:
                    CreateUniversalLogoutDialog(universalLogoutMessage);
                    break;
            }
        }

        /// <summary>
        /// Builds the login view model from the message and passes both to the shared WebView2 host
        /// builder; the logout path below does the same with the logout factory.
        /// </summary>
        protected virtual void CreateUniversalLoginDialog(TryUniversalLoginMessage universalLoginMessage)
        {
            UniversalLoginDialogViewModel universalLoginDialogViewModel =
                ViewModelFactoryFacade.UniversalLoginDialogViewModelFactory.Create(universalLoginMessage);

            CreateWebView2HostDialog(universalLoginMessage, universalLoginDialogViewModel);
        }

        protected virtual void CreateUniversalLogoutDialog(TryUniversalLogoutMessage universalLogoutMessage)
        {
            UniversalLogoutDialogViewModel universalLogoutDialogViewModel =
                ViewModelFactoryFacade.UniversalLogoutDialogViewModelFactory.Create(universalLogoutMessage);

            CreateWebView2HostDialog(universalLogoutMessage, universalLogoutDialogViewModel);
        }

        /// <summary>
        /// The control factory builds a fresh WebView2Host, with its own logger and the view model
        /// as DataContext, each time it is invoked.
        /// </summary>
        protected virtual void CreateWebView2HostDialog(ICreateViewMessage createViewMessage,
                                                        WebView2HostViewModel viewModel)
        {
            // Waits for a CloseMessageDialogMessage whose Guid equals the creating message's Id
            // and ignores all others; on the first match it disposes itself, so later closes are
            // not handled, and republishes a CloseDialogWindowMessage for that Guid. Example: a
            // close for id A while dialogs A and B are open affects only A.
            viewModel.CloseDialogCallBackDisposable.Disposable =
                MessageQueue.StatefulMessageStream<CloseMessageDialogMessage>()
                            .ObserveOn(Scheduler)
                            .Subscribe(o =>
                            {
                                if (o.Guid != createViewMessage.Id)
                                    return;

                                viewModel.CloseDialogCallBackDisposable.Dispose();

                                MessageQueue.PublishStateful(new CloseDialogWindowMessage(o.Guid));
                            });

            // If a matching close has already disposed the subscription, no window is requested.
            if (viewModel.CloseDialogCallBackDisposable.IsDisposed)
                return;

            // create UI controls
            MessageQueue.Publish(new CreateDialogWindowMessage(viewModel.Id,
                                 () => new WebView2Host(_viewFactoryFacade.WebView2ConfigurationProvider,
                                                        Scheduler,
                                                        LoggingFactory.Create<WebView2Host>())
                                 {
                                     DataContext = viewModel
                                 },
                                 w =>
                                 {
                                     // Keeps the login and logout window above other windows; the
                                     // two true arguments below ask for modal display and set
                                     // BringExcelToFrontOnClose.
                                     w.Topmost = true;
                                 },
                                 true,
                                 true));
        }

        protected virtual void CreateRemapConnectionsDialog(ShowRemapConnectionsDialogMessage showRemapConnectionsDialogMessage)
        {
            ConnectionsDialogViewModel connectionsDialogViewModel =
                ViewModelFactoryFacade.RemapConnectionsViewModelFactory
                                      .Create(vm => vm.SetGuid(showRemapConnectionsDialogMessage.Id));

            // async call to newInstance
            ViewModelFactoryFacade.RemapConnectionsViewModelFactory.PopulateDataAsync(connectionsDialogViewModel, showRemapConnectionsDialogMessage.Connections);

            // PopulateDataAsync's result is not awaited, so this check and the publish below run
            // without waiting for the data; no close subscription is attached in this builder, so
            // the window is skipped only if the disposable is already disposed.
            if (connectionsDialogViewModel.CloseDialogCallBackDisposable.IsDisposed)
                return;

            // create UI controls
            MessageQueue.Publish(new CreateDialogWindowMessage(connectionsDialogViewModel.Id,
                                 () => new DialogContentControl
                                 {
                                     Width = 824,
                                     Height = 624,
                                     Content = new ConnectionsView { DataContext = connectionsDialogViewModel },
                                     DataContext = connectionsDialogViewModel
                                 },
                                 window =>
                                 {
                                     // This window is not topmost and keeps the defaults,
                                     // non-modal and no bring-to-front on close; its 824 by 624
                                     // content control and the ConnectionsView inside it share the
                                     // same view model as DataContext.
                                     window.Topmost = false;
                                 }));
        }

        protected virtual void CreateMessageDialog(IShowMessageDialogMessage messageDialogMessage)
        {
            DialogViewModel vm = new DialogViewModel(messageDialogMessage.Id);

            // Same close wiring as the WebView2 dialogs, keyed on the message Id; it is attached
            // before a controller initialises the view model, so the IsDisposed check afterwards
            // skips the window if a matching close has already been handled.
            vm.CloseDialogCallBackDisposable.Disposable =
                MessageQueue.StatefulMessageStream<CloseMessageDialogMessage>()
                            .ObserveOn(Scheduler)
                            .Subscribe(o =>
                            {
                                if (o.Guid != messageDialogMessage.Id)
                                    return;

                                vm.CloseDialogCallBackDisposable.Dispose();

                                MessageQueue.PublishStateful(new CloseDialogWindowMessage(o.Guid));
                            });

            // Progress messages get the progress controller and every other message dialog gets
            // the generic one; each controller is created per dialog and not stored here.
            switch (messageDialogMessage)
            {
                case IShowProgressDialogMessage showProgressDialogMessage:
                    new ProgressDialogViewModelController(MessageQueue, Scheduler)
                        .Initialise(vm, showProgressDialogMessage);
                    break;

                default:
                    new MessageDialogViewModelController(MessageQueue, Scheduler)
                        .Initialise(vm, messageDialogMessage);
                    break;
            }

            if (vm.CloseDialogCallBackDisposable.IsDisposed)
                return;

            // create UI controls
            MessageQueue.Publish(new CreateDialogWindowMessage(vm.Id,
                                 () =>
                                 {
                                     // The view is built only when the consumer calls the factory;
                                     // the request is non-modal and sets BringExcelToFrontOnClose.
                                     DialogView view = new DialogView { DataContext = vm };

                                     return view;
                                 },
                                 bringExcelToFrontOnClose: true));
        }
        #endregion
    }
}
