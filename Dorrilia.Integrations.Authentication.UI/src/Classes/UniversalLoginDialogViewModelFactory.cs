/*
 * Builds the view model for a browser-based login dialog and runs the PKCE authorization-code
 * exchange behind it. Create gives the dialog its login URL, code verifier and redirect URI.
 * PopulateDataAsync adds a Close command tied to a cancellation source. InitialiseSubscriptions
 * turns command options into bound command view models and passes each web view message to
 * OnWebView2MessageReceived. That handler exchanges the returned code, publishes the user,
 * workspaces and an AuthenticationResultMessage, then closes the dialog, while the constructor's
 * subscription turns failed results into an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Authentication.UI.ViewModels;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Cryptography;
using System.Linq;

namespace Dorrilia.Integrations.Authentication.UI.Classes
{
    public class UniversalLoginDialogViewModelFactory :
        ViewModelFactoryBase<UniversalLoginDialogViewModel>, IUniversalLoginDialogViewModelFactory
    {
        /// <summary>
        /// Repositories come from these delegates at the moment of use rather than being held as
        /// instances.
        /// </summary>
        private readonly Func<IAuthenticationRepositoryUniversalLogin> _authenticationRepositoryFactory;
        private readonly ISharedStringProvider _sharedStringProvider;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly System.Reactive.Concurrency.IScheduler _scheduler;
        private readonly ILoggingProxy _log;
        private readonly IWorkspaceAccessProvider _workspaceAccessProvider;
        /// <summary>
        /// Receives the user read after a code exchange; null is pushed when the exchange returns
        /// false or the dialog was cancelled during the reads.
        /// </summary>
        private readonly System.Reactive.Subjects.ISubject<User> _userStream;
        private readonly Func<IUserRepository> _userRepoFactory;
        private readonly Func<IWorkspaceRepository> _workspaceRepoFactory;

        public UniversalLoginDialogViewModelFactory(
            Func<IAuthenticationRepositoryUniversalLogin> authenticationRepositoryFactory,
            ISharedStringProvider sharedStringProvider,
            IReactiveMessageQueue messageQueue,
            System.Reactive.Concurrency.IScheduler scheduler,
            ILoggingFactory<UniversalLoginDialogViewModelFactory> loggingFactory,
            IWorkspaceAccessProvider workspaceAccessProvider,
            System.Reactive.Subjects.ISubject<User> userStream,
            Func<IUserRepository> userRepoFactory,
            Func<IWorkspaceRepository> workspaceRepoFactory,
            ISharedStringProvider stringProvider)
        {
            _authenticationRepositoryFactory = authenticationRepositoryFactory;
            _sharedStringProvider = sharedStringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _workspaceAccessProvider = workspaceAccessProvider;
            _userStream = userStream;
            _userRepoFactory = userRepoFactory;
            _workspaceRepoFactory = workspaceRepoFactory;
            _log = loggingFactory.Create();
            // This subscription lasts as long as the factory and reacts to every published result,
            // including the ones this factory publishes itself.
            messageQueue
                .MessageStream<AuthenticationResultMessage>()
                .Subscribe(HandleAuthenticationResultMessage);
        }

        /// <summary>
        /// A success is only logged. A failure raises a non-blocking error dialog with the shared
        /// error title and message and a single Close button.
        /// </summary>
        private void HandleAuthenticationResultMessage(AuthenticationResultMessage authenticationResultMessage)
        {
            _log.Info($"Authentication Status {(authenticationResultMessage.Success ? "Success" : "Failure")}");

            if (authenticationResultMessage.Success)
            {
                return;
            }

            var dialogMessage = new ShowMessageDialogMessage(Guid.NewGuid());
            dialogMessage.MessageTypeStream.OnNext(UiMessageType.NonBlockingError);
            dialogMessage.TitleStream.OnNext(_sharedStringProvider.ErrorLoggingInTitle);
            dialogMessage.SubtitleStream.OnNext(_sharedStringProvider.ErrorLoggingInMessage);

            dialogMessage.CommandsSourceCache.Edit(o =>
            {
                o.AddOrUpdate(CreateCloseButtonCommandOptions());
            });

            _messageQueue.Publish(dialogMessage);

            return;
        }

        private ICommandOptions CreateCloseButtonCommandOptions()
        {
            // Sort order -2 keeps this button apart from the -1 used to mark this factory's own
            // Close command.
            var closeButtonCommand = new CommandOptions
            {
                SortOrder = -2
            };

            closeButtonCommand.IsVisible.OnNext(true);
            closeButtonCommand.CanExecuteCommand.OnNext(true);
            closeButtonCommand.CommandText.OnNext("Close");

            return closeButtonCommand;
        }

        /// <summary>
        /// Each call creates a new verifier/challenge pair, so the verifier handed back must stay
        /// paired with this exact URL; a verifier from another call will not match its challenge.
        /// </summary>
        protected virtual string GetUniversalLoginPageUrl(IEnvironmentSettings environment, out string codeVerifier)
        {
            GeneratePkce(out codeVerifier, out string codeChallenge);
            var clientParams = UniversalLoginUtils.GetClientParameter(environment);
            var clientName = clientParams.Item1;
            var clientValue = clientParams.Item2;

            // S256 declares the challenge to be the SHA-256 of the verifier. The redirect_uri here
            // must equal the one sent later with the code, which Create ensures by calling
            // GetRedirectUri with the same settings.
            var authUrl = $"{environment.BaseUrl}/auth/authorize?code_challenge={codeChallenge}&code_challenge_method=S256&{clientName}={clientValue}&redirect_uri={GetRedirectUri(environment)}";
            
            return authUrl;
        }

        protected virtual string GetRedirectUri(IEnvironmentSettings environmentSettings)
        {
            // This is plain concatenation, so UniversalLoginBaseUrl needs its trailing slash: a
            // base ending in "/ul/" yields ".../ul/login-end.html", while without the slash the
            // file name is glued onto the last segment.
            return $"{environmentSettings.UniversalLoginBaseUrl}login-end.html";
        }

        /// <summary>
        /// 32 random bytes give 44 base64 characters, one of them '=' padding; trimming leaves a
        /// 43-character verifier, the PKCE minimum length. The challenge is the SHA-256 of the
        /// verifier's UTF-8 bytes, encoded the same way, so its 32 hash bytes also become 43
        /// characters.
        /// </summary>
        protected virtual void GeneratePkce(out string codeVerifier, out string codeChallenge)
        {
            var rng = RandomNumberGenerator.Create();
            var bytes = new byte[32];
            rng.GetBytes(bytes);
            // Swapping '+' and '/' and dropping '=' makes the value URL-safe, so it can go into
            // the query string unescaped.
            codeVerifier = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(codeVerifier));
                codeChallenge = Convert.ToBase64String(hash).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// OptIn means only members marked JsonProperty are read; the lowercase property names
        /// match the message keys status and code.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        internal class WebMessage
        {
            [JsonProperty]
            public string status { get; set; }

            [JsonProperty]
            public string code { get; set; }
        }

        private async Task OnWebView2MessageReceived(string s, UniversalLoginDialogViewModel viewModel)
        {
            try
            {
                var message = JsonConvert.DeserializeObject<WebMessage>(s);

                // Any status other than "success", including a missing one, goes to the catch
                // block as a failed result; a null deserialisation result also lands there through
                // the resulting exception.
                if (message.status != "success")
                {
                    throw new Exception("Authentication failed");
                }

                // The verifier and redirect URI are the ones stored by Create, so they match the
                // challenge and redirect URI in the authorize request this code came from.
                var result = await _authenticationRepositoryFactory().TryAuthenticate(viewModel.CodeVerifier, message.code, viewModel.RedirectUri, viewModel.CancellationToken);

                User user = null;
                IEnumerable<Workspace> workspaces = null;

                if (result)
                {
                    user = await _userRepoFactory().Read(viewModel.CancellationToken);
                    // Read yields an observable here; ToList gathers every emitted workspace into
                    // one list and ToTask completes when the sequence does.
                    workspaces = await _workspaceRepoFactory().Read(viewModel.CancellationToken).ToList().ToTask();
                    // If Close was pressed during the reads, both results are thrown away, but
                    // result keeps the value the exchange returned.
                    if (viewModel.CancellationToken.IsCancellationRequested)
                    {
                        user = null;
                        workspaces = null;
                    }
                }

                // These steps also run when result is false, pushing a null user and passing null
                // to SetWorkspaces.
                _userStream.OnNext(user);
                _messageQueue.Publish(new AuthenticationResultMessage(result, viewModel.CancellationToken));
                _workspaceAccessProvider.SetWorkspaces(workspaces?.ToArray());
            }
            catch (Exception ex)
            {
                _log.Error("Authentication Error", ex);
                // Bad JSON, a non-success status or any repository error reaches subscribers as a
                // false result, which the constructor's handler turns into the error dialog.
                _messageQueue.Publish(new AuthenticationResultMessage(false, viewModel.CancellationToken));
            }
            finally
            {
                //Close window
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
            }
        }

        /// <summary>
        /// Both subscriptions are yielded as disposables for the base class to hold; the second
        /// depends on the view model's stored verifier and token.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(UniversalLoginDialogViewModel viewModel)
        {
            // Each command option becomes a CommandViewModel. IsExecuting is set around the
            // action, and CanExecute is the option's flag AND NOT executing, so a button is
            // disabled while its own action runs.
            yield return viewModel.CommandCache.Connect()
                .Transform(c =>
                {
                    var vm = new CommandViewModel();

                    vm.Command = ReactiveCommand.Create(() =>
                    {
                        vm.IsExecuting = true;
                        c.CommandAction();
                        vm.IsExecuting = false;
                    },
                    c.CanExecuteCommand.ObserveOn(_scheduler).CombineLatest(vm.WhenAnyValue(o => o.IsExecuting).ObserveOn(_scheduler), (a, b) => a && !b)
                    );

                    c.CommandText
                    .ObserveOn(_scheduler)
                    .Subscribe(t => vm.Text = t);

                    c.IsVisible
                    .ObserveOn(_scheduler)
                    .Subscribe(v => vm.IsVisible = v);

                    // -1 marks the Close command added in PopulateDataAsync. It becomes the
                    // dialog's CloseCommand and cancel button and drives CloseButtonIsVisible; any
                    // other option becomes a default button.
                    if (c.SortOrder == -1)
                    {
                        viewModel.CloseCommand = vm.Command;
                        c.IsVisible
                        .ObserveOn(_scheduler)
                        .Subscribe(v => viewModel.CloseButtonIsVisible = v);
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

            yield return viewModel.WebView2MessageQueue
                .Subscribe(s =>
                {
                    // Task.Run moves the exchange off the subscription's thread. The task is not
                    // awaited, so the handler's own try/catch is what deals with errors.
                    Task.Run(async () =>
                    {
                        await OnWebView2MessageReceived(s, viewModel);
                    });
                });
        }

        public override Task<bool> PopulateDataAsync(UniversalLoginDialogViewModel viewModel)
        {
            // The dialog has a fixed width of 420 and a zoom of 1.
            viewModel.Width = 420;
            viewModel.ZoomFactor = 1;

            // Only the Close action below can cancel this source; the exchange handler and
            // repository reads observe its token through the view model.
            var cts = new CancellationTokenSource();

            viewModel.CancellationToken = cts.Token;

            var closeCommand = new CommandOptions { SortOrder = -1 };

            closeCommand
                .CommandText
                .OnNext(_sharedStringProvider.Close);

            closeCommand
                .CanExecuteCommand
                .OnNext(true);

            closeCommand.CommandAction = () =>
            {
                // Cancelling before closing lets an exchange still in flight see the token and
                // discard its user and workspace reads.
                cts.Cancel();
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
            };

            viewModel.CommandCache.Edit(o =>
            {
                o.AddOrUpdate(closeCommand);
            });

            return Task.FromResult(true);
        }

        /// <summary>
        /// The initialiser stores the verifier from the same GeneratePkce call whose challenge went
        /// into the URL, plus a redirect URI built the same way as the one inside that URL.
        /// </summary>
        public UniversalLoginDialogViewModel Create(TryUniversalLoginMessage tryUniversalLoginMessage)
        {
            return base.Create(vm =>
            {
                vm.Id = tryUniversalLoginMessage.Id;
                var loginUrl = GetUniversalLoginPageUrl(tryUniversalLoginMessage.EnvironmentSettings, out var codeVerifier);
                vm.Uri = new Uri(loginUrl);
                vm.CodeVerifier = codeVerifier;
                vm.RedirectUri = GetRedirectUri(tryUniversalLoginMessage.EnvironmentSettings);
            });
        }
    }
}
