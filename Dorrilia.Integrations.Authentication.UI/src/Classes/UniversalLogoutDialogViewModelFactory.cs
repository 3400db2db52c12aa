/*
 * Builds and wires the dialog that shows a hosted web logout page. Create copies the request id
 * into the dialog and sets its address; PopulateDataAsync sets size, zoom, a cancellation token
 * and a close command; InitialiseSubscriptions turns the command cache into bound command view
 * models and passes each message from the page to OnWebView2MessageReceived. That handler reads
 * the page's status, publishes a LogoutResultMessage marked as success or failure, and then asks
 * for the dialog to close. The constructor listens for LogoutResultMessage on the shared queue, so
 * any failed result shows an error dialog with a close button.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Authentication.UI.ViewModels;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;

using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using DynamicData;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Authentication.UI.Classes
{
    public class UniversalLogoutDialogViewModelFactory : ViewModelFactoryBase<UniversalLogoutDialogViewModel>, IUniversalLogoutDialogViewModelFactory
    {
        private readonly Func<IAuthenticationRepositoryUniversalLogin> _authenticationRepositoryFactory;
        private readonly ISharedStringProvider _sharedStringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// Scheduler that command state, text and visibility updates are moved onto before they
        /// reach view models.
        /// </summary>
        private readonly IScheduler _scheduler;
        private readonly ILoggingProxy _log;
        private readonly ISubject<User> _userStream;

        public UniversalLogoutDialogViewModelFactory(
            Func<IAuthenticationRepositoryUniversalLogin> authenticationRepositoryFactory,
            ISharedStringProvider sharedStringProvider,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            ILoggingFactory<UniversalLoginDialogViewModelFactory> loggingFactory,
            IWorkspaceAccessProvider workspaceAccessProvider,
            ISubject<User> userStream,
            Func<IUserRepository> userRepoFactory,
            Func<IWorkspaceRepository> workspaceRepoFactory,
            ISharedStringProvider stringProvider)
        {
            _authenticationRepositoryFactory = authenticationRepositoryFactory;
            _sharedStringProvider = sharedStringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _userStream = userStream;
            _log = loggingFactory.Create();

            // Listens for logout results from any sender on the queue, including the ones
            // published by OnWebView2MessageReceived below.
            _messageQueue.MessageStream<LogoutResultMessage>()
                .Subscribe(HandleLogoutResultMessage);
        }

        private void HandleLogoutResultMessage(LogoutResultMessage authenticationResultMessage)
        {
            // A successful result needs no extra UI; only failures are shown to the user.
            if (!authenticationResultMessage.Success)
            {
                // A new id keeps each error dialog separate from any other open message dialog.
                ShowMessageDialogMessage message = new(Guid.NewGuid());

                message.MessageTypeStream.OnNext(Common.UI.Enumerations.UiMessageType.Error);
                message.TitleStream.OnNext(_sharedStringProvider.ErrorLoggingOut);
                message.SubtitleStream.OnNext(_sharedStringProvider.ErrorLoggingOutMessage);

                // Edit applies the change as one cache update, and the close button is the only
                // command in it.
                message.CommandsSourceCache.Edit(o =>
                {
                    o.AddOrUpdate(CreateCloseButtonCommandOptions());
                });
                _messageQueue.Publish(message);
            }
        }


       
        /// <summary>
        /// Returns a new visible, enabled button with Cancel sort order and the text Close on each
        /// call.
        /// </summary>
        private ICommandOptions CreateCloseButtonCommandOptions()
        {
            CommandOptions result = new()
            {
                SortOrder = CommandSortOrder.Cancel
            };
            result.IsVisible.OnNext(true);
            result.CanExecuteCommand.OnNext(true);
            result.CommandText.OnNext("Close");
            return result;
        }


       /// <summary>
       /// Builds the logout address from the auth base URL, the client parameter and the return
       /// page. Example: with base B, client name N and login base U, the result is
       /// B/v2/logout?client_name=N&amp;returnTo=Ulogout-end.html.
       /// </summary>
       protected virtual string GetUniversalLogoutPageUrl(IEnvironmentSettings environment)
        {


            (string clientIdParameterName, string clientIdValue) = UniversalLoginUtils.GetClientParameter(environment);

            return $"{environment.AuthBaseUrl}/v2/logout?{clientIdParameterName}={clientIdValue}&returnTo=" + GetRedirectUri(environment);
        }

        /// <summary>
        /// The page name is appended with no separator, so UniversalLoginBaseUrl must end in a
        /// slash to give a valid path.
        /// </summary>
        protected virtual string GetRedirectUri(IEnvironmentSettings environmentSettings)
        {
            return environmentSettings.UniversalLoginBaseUrl + "logout-end.html";
        }


        /// <summary>
        /// Only members marked JsonProperty are read. The page posts JSON with a status field.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        internal class WebMessage
        {
            [JsonProperty]
            public string status { get; set; }
        }

        private async Task OnWebView2MessageReceived(string s, UniversalLogoutDialogViewModel viewModel)
        {
            try
            {
                // Malformed JSON throws, and the text null deserializes to null so reading status
                // throws; both cases go to the failure branch.
                string jsonMessage = JsonConvert.DeserializeObject<WebMessage>(s).status;

                // Any status other than exactly success (the match is case sensitive) is treated
                // as a failure and handled in the catch.
                if ("success" != jsonMessage)
                    throw new Exception("Logout failed");

                // The success result is published on the thread pool and awaited, so it is sent
                // before the finally block closes the dialog.
                await Task.Run(() =>
                {
                
                    _messageQueue.Publish(new LogoutResultMessage(true, viewModel.CancellationToken));

                });
            }
            catch (Exception ex)
            {
                // Parse, status and publish errors all end here and are reported as a failed
                // logout, which the constructor's handler turns into an error dialog.
                _log.Error("Authentication Error", ex);

                _messageQueue.Publish(new LogoutResultMessage(false, viewModel.CancellationToken));
            }
            finally
            {
                // This runs on both paths, so the dialog closes whether or not logout succeeded.
                _messageQueue.PublishStateful(
                    new CloseMessageDialogMessage(viewModel.Id));
            }
        }

        /// <summary>
        /// Yields two subscriptions tied to this view model: one mirrors CommandCache into the
        /// bound Commands list, and the other handles messages from the hosted page.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(UniversalLogoutDialogViewModel viewModel)
        {
            yield return viewModel.CommandCache.Connect()
                .Transform(c =>
                {
                    CommandViewModel vm = new CommandViewModel();

                    // The command can run only while its option allows it and it is not already
                    // running; IsExecuting is set around the action to block re-entry.
                    vm.Command = ReactiveCommand.Create(() =>
                    {
                        vm.IsExecuting = true;
                        c.CommandAction();
                        vm.IsExecuting = false;
                    }, c.CanExecuteCommand.ObserveOn(_scheduler).CombineLatest(vm.WhenAnyValue(o => o.IsExecuting).ObserveOn(_scheduler), (a, b) => a  && !b));
                    
                    c.CommandText.ObserveOn(_scheduler).Subscribe(t => vm.Text = t);
                    c.IsVisible.ObserveOn(_scheduler).Subscribe(v => vm.IsVisible = v);
                    // CancelFirst marks the dialog's own close command, which becomes
                    // CloseCommand, controls the close button's visibility and acts as cancel;
                    // every other command is marked as default.
                    if (c.SortOrder == CommandSortOrder.CancelFirst)
                    {
                        viewModel.CloseCommand = vm.Command;
                        c.IsVisible.ObserveOn(_scheduler).Subscribe(v => viewModel.CloseButtonIsVisible = v);
                        vm.IsCancel = true;
                    }
                    else
                    {
                        vm.IsDefault = true;
                    }
                    return vm;
                })
                .ObserveOn(_scheduler)
                .Bind(viewModel.Commands)
                .Subscribe();
            yield return viewModel.WebView2MessageQueue.Subscribe(s =>
            {
                // Each message is handled on the thread pool without waiting, so the page callback
                // returns at once and several messages may be handled at the same time.
                Task.Run(async () =>
                {
                    await OnWebView2MessageReceived(s, viewModel);
                });
            });
        }

        /// <summary>
        /// Sets a fixed width of 420 and a zoom of 1, makes a token source whose token both result
        /// messages carry, adds the close command, and returns a completed true.
        /// </summary>
        public override Task<bool> PopulateDataAsync(UniversalLogoutDialogViewModel viewModel)
        {
            viewModel.Width = 420;
            viewModel.ZoomFactor = 1;
            CancellationTokenSource cts = new CancellationTokenSource();
            viewModel.CancellationToken = cts.Token;

            CommandOptions closeCommand = new()
            {
                SortOrder = CommandSortOrder.CancelFirst
            };
            closeCommand.CommandText.OnNext(_sharedStringProvider.Close);
            closeCommand.CanExecuteCommand.OnNext(true);
            // Closing cancels the token first, so any holder of it sees the cancellation, and then
            // requests that the dialog with this id close.
            closeCommand.CommandAction = () =>
            {
                cts.Cancel();
                _messageQueue.PublishStateful(
                    new CloseMessageDialogMessage(viewModel.Id));
            };

            viewModel.CommandCache.Edit(o =>
            {
                o.AddOrUpdate(closeCommand);
            });

            return Task.FromResult(true);
        }

        /// <summary>
        /// The request id becomes the dialog id, which is the id that later
        /// CloseMessageDialogMessage calls target. The address is built through the overridable
        /// methods above.
        /// </summary>
        public UniversalLogoutDialogViewModel Create(TryUniversalLogoutMessage tryUniversalLoginMessage)
        {
            return Create(vm =>
            {
                vm.Id = tryUniversalLoginMessage.Id;
                vm.Uri = new Uri(GetUniversalLogoutPageUrl(tryUniversalLoginMessage.EnvironmentSettings));
            });
        }
    }
}
