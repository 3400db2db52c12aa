using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using DynamicData;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
    /// <summary>
    /// Factory for creating new instances of the <see cref="UpdateAvailablePromptViewModel"/>.
    /// </summary>
    /// <seealso cref="Dorrilia.Integrations.Common.UI.Factories.BaseClasses.ViewModelFactoryBase{T}" />
    /// <seealso cref="Dorrilia.Plugins.Excel.GUI.Interfaces.Factories.IUpdateAvailablePromptViewModelFactory" />
    public class UpdateAvailablePromptViewModelFactory : ViewModelFactoryBase<UpdateAvailablePromptViewModel>, IUpdateAvailablePromptViewModelFactory
    {
        /// <summary>
        /// The excel string provider
        /// </summary>
        private readonly IExcelStringProvider _excelStringProvider;

        /// <summary>
        /// The message queue
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;

        /// <summary>
        /// The scheduler
        /// </summary>
        private readonly IScheduler _scheduler;

        /// <summary>
        /// The log
        /// </summary>
        private readonly ILoggingProxy _log;

        /// <summary>
        /// The latest version information provider.
        /// </summary>
        private readonly ILatestVersionInfoProvider _uri;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateAvailablePromptViewModelFactory"/> class.
        /// </summary>
        /// <param name="excelStringProvider">The excel string provider.</param>
        /// <param name="messageQueue">The message queue.</param>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="loggingProxyFactory">The logging proxy factory.</param>
        /// <param name="latestVersionInfoUri">The latest version information uri.</param>
        public UpdateAvailablePromptViewModelFactory(
            IExcelStringProvider excelStringProvider,
            IReactiveMessageQueue messageQueue,
            IScheduler scheduler,
            ILoggingFactory<UpdateAvailablePromptViewModelFactory> loggingProxyFactory,
            ILatestVersionInfoProvider latestVersionInfoUri)
        {
            _excelStringProvider = excelStringProvider;
            _messageQueue = messageQueue;
            _scheduler = scheduler;
            _log = loggingProxyFactory.Create();
            _uri = latestVersionInfoUri;
        }

        /// <summary>
        /// Start a <see cref="UpdateAvailablePromptViewModel"/> view-model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns></returns>
        protected override IEnumerable<System.IDisposable> InitialiseSubscriptions(UpdateAvailablePromptViewModel viewModel)
        {
            // Rebinds the cache to the view model's Messages collection on the scheduler, so bound
            // UI lists are only touched on that scheduler's thread.
            yield return viewModel
                .MessageCache
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.Messages)
                .Subscribe();

            // Each CommandOptions in the cache becomes one CommandViewModel. The subscriptions
            // made inside the transform are not returned, so they are not disposed together with
            // the view model's own subscriptions.
            yield return viewModel
                .CommandCache
                .Connect()
                .Transform(c =>
                {
                    CommandViewModel vm = new CommandViewModel();
                    vm.Command = ReactiveUI.ReactiveCommand.Create(() =>
                    {
                        // The CanExecute stream below combines the caller's condition with
                        // IsExecuting, so the button is disabled while the action runs. Because
                        // the action is synchronous, the flag only stays true for the duration of
                        // the call.
                        vm.IsExecuting = true;
                        c.CommandAction();
                        // If CommandAction throws, this line is skipped and IsExecuting stays
                        // true, which leaves the button disabled.
                        vm.IsExecuting = false;
                    },
                    c.CanExecuteCommand
                        .ObserveOn(_scheduler)
                        .CombineLatest(vm.WhenAnyValue(o => o.IsExecuting).ObserveOn(_scheduler), (a, b) => a && !b));

                    c.CommandText
                        .ObserveOn(_scheduler)
                        .Subscribe(t => vm.Text = t);

                    c.IsVisible
                        .ObserveOn(_scheduler)
                        .Subscribe(v => vm.IsVisible = v);

                    // A SortOrder of -1 marks the close button. It becomes the view model's
                    // CloseCommand and the cancel button, and its visibility drives
                    // CloseButtonIsVisible. Any other order is treated as the default button.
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
                }).ObserveOn(_scheduler)
                .Bind(viewModel.Commands)
                .Subscribe();
        }

        /// <summary>
        /// Method to populate the new view-model.
        /// </summary>
        /// <param name="viewModel">View model to populate</param>
        /// <returns>
        /// Promise on execution
        /// </returns>
        public override async Task<bool> PopulateDataAsync(UpdateAvailablePromptViewModel viewModel)
        {
            // An unrecognised PromptType falls through every case and leaves the view model
            // unpopulated, while the method still reports true.
            switch (viewModel.PromptType)
            {
                case UpdatePromptType.NoUpdate:
                    this.BuildNoUpdatePrompt(viewModel);
                    break;
                case UpdatePromptType.UpdateAvailable:
                    this.BuildUpdateAvailablePrompt(viewModel);
                    break;
                case UpdatePromptType.UpdateIsDeprecated:
                    this.BuildDeprecatedPrompt(viewModel);
                    break;
            }

            // Nothing here awaits real work; the method only wraps a completed true result to
            // satisfy the async signature.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Builds for AddIn is deprecated prompt.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        private void BuildDeprecatedPrompt(UpdateAvailablePromptViewModel viewModel)
        {
            // set the content
            viewModel.Title = _excelStringProvider.UpdateAvailableDeprecationTitle;
            // HyperLinkPrefix starts as the description and may have the deprecate-in text
            // appended below, so this assignment must come before that append.
            viewModel.HyperLinkPrefix = _excelStringProvider.UpdateAvailableDeprecationDescription;
            viewModel.SeeAdvantagesDescription = this._excelStringProvider.UpdateAvailableSeeAdvantagesDescription;

            viewModel.MessageType = UiMessageType.Hyperlinked;

            // Without a deprecation date, the day count and date text are left unset and only the
            // plain description is shown.
            if (viewModel.DeprecationDate.HasValue)
            {
                viewModel.HyperLinkPrefix += _excelStringProvider.UpdateAvailableDeprecationDeprecateIn;

                // TimeSpan.Days truncates toward zero and Math.Max clamps past dates, so a date
                // 3.9 days ahead gives "3 days" and one 2 days ago gives "0 days". The difference
                // uses local time (DateTime.Now).
                viewModel.DaysUntilDeprecatedDescription = Math.Max(0, (viewModel.DeprecationDate.Value - DateTime.Now).Days).ToString() + " days";
                // The "MMMM dd yyyy" format follows the current culture's month names, for example
                // "March 05 2025".
                viewModel.DateWhenDeprecatedDescrption = viewModel.DeprecationDate.Value.ToString("MMMM dd yyyy");
            }

            viewModel.HyperLinkText = _excelStringProvider.LatestVersionInfoHyperLinkText;
            viewModel.HyperLinkSuffix = _excelStringProvider.LatestVersionInfoHyperLinkSuffix;
            // When updates are not allowed, the update-on-close text is replaced by the tooltip
            // that explains updates are disabled, matching the missing upgrade button.
            viewModel.UpdateOnCloseDescription = viewModel.CanPerformUpdates ? this._excelStringProvider.UpdateAvailableUpdateOnCloseDescription : UIStrings.Ribbon_UpdatesDisabled_ToolTip;

            // manage the hyperlink command
            viewModel.HyperLinkCommand = ReactiveUI.ReactiveCommand.Create(() => Process.Start(new ProcessStartInfo(_uri.LatestVersionInfoUri)));

            // define the ok button
            CommandOptions okCommand = new CommandOptions { SortOrder = 0 };
            // CommandText is an observable, so the label is pushed into it here. The transform's
            // subscription then copies the label to the button once the command is bound.
            okCommand.CommandText.OnNext(_excelStringProvider.UpgradeAddin);

            okCommand.CommandAction = () =>
            {
                // Publishing runs on a thread-pool task so the command handler returns
                // immediately. The update message is published before the dialog-close message.
                Task.Run(() =>
                {
                    // on close message should cause the update to be run
                    _messageQueue.Publish(new UpdateAddinAfterCloseMessage());

                    // when the close button is hit the completion message and close message will cause the dialog to close
                    _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
                });
            };
            // The upgrade button is only added to the cache when updates are allowed. Otherwise
            // the dialog offers just the close button.
            if (viewModel.CanPerformUpdates)
            {
                // AddOrUpdate replaces an entry with the same key, so building the prompt again
                // does not duplicate buttons as long as the cache keys on the options.
                viewModel.CommandCache.Edit(o => o.AddOrUpdate(okCommand));
            }

            // define the close button
            CommandOptions closeCommand = new CommandOptions { SortOrder = -1 };
            closeCommand.CommandText.OnNext(_excelStringProvider.Close);

            closeCommand.CommandAction = () =>
            {
                // when the close button is hit the completion message and close message will cause the dialog to close
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
            };
            // The close button is added last, and its SortOrder of -1 is what the transform uses
            // to wire it up as CloseCommand and the cancel button.
            viewModel.CommandCache.Edit(o => o.AddOrUpdate(closeCommand));
        }

        /// <summary>
        /// Builds for no update prompt.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        private void BuildNoUpdatePrompt(UpdateAvailablePromptViewModel viewModel)
        {
            // set the content
            viewModel.Title = _excelStringProvider.NoUpdateTitle;
            viewModel.HyperLinkPrefix = _excelStringProvider.NoUpdateDescription;

            // Unlike the deprecation prompt, this one is not hyperlinked, so no link text or
            // hyperlink command is set.
            viewModel.MessageType = UiMessageType.Supporting;

            // define the ok button
            CommandOptions okCommand = new CommandOptions { SortOrder = 0 };
            okCommand.CommandText.OnNext(_excelStringProvider.Ok);

            okCommand.CommandAction = () =>
            {
                Task.Run(() =>
                {
                    // when the button is hit the completion message and close message will cause the dialog to close
                    _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
                });
            };
            // This is the only button. With SortOrder 0 it becomes the default button, and because
            // no -1 entry exists, CloseCommand is never assigned.
            viewModel.CommandCache.Edit(o => o.AddOrUpdate(okCommand));

            // no close button
            viewModel.CloseButtonIsVisible = false;
        }

        /// <summary>
        /// Builds for update available prompt.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        private void BuildUpdateAvailablePrompt(UpdateAvailablePromptViewModel viewModel)
        {
            // set the content
            viewModel.Title = _excelStringProvider.UpdateAvailableTitle;
            // This prompt mirrors the deprecation prompt but has no deadline text and uses the
            // Supporting message type instead of Hyperlinked.
            viewModel.HyperLinkPrefix = _excelStringProvider.UpdateAvailableDescription;

            viewModel.MessageType = UiMessageType.Supporting;

            viewModel.HyperLinkText = _excelStringProvider.LatestVersionInfoHyperLinkText;
            viewModel.HyperLinkSuffix = _excelStringProvider.LatestVersionInfoHyperLinkSuffix;
            viewModel.UpdateOnCloseDescription = viewModel.CanPerformUpdates ? this._excelStringProvider.UpdateAvailableUpdateOnCloseDescription : UIStrings.Ribbon_UpdatesDisabled_ToolTip;

            // manage the hyperlink command
            viewModel.HyperLinkCommand = ReactiveUI.ReactiveCommand.Create(() => Process.Start(new ProcessStartInfo(_uri.LatestVersionInfoUri)));

            // define the ok button
            CommandOptions okCommand = new CommandOptions { SortOrder = 0 };
            okCommand.CommandText.OnNext(_excelStringProvider.UpgradeAddin);

            okCommand.CommandAction = () =>
            {
                Task.Run(() =>
                {
                    // on close message should cause the update to be run
                    _messageQueue.Publish(new UpdateAddinAfterCloseMessage());

                    // when the close button is hit the completion message and close message will cause the dialog to close
                    _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
                });
            };
            // As in the deprecation prompt, the upgrade button is omitted when updates are not
            // allowed.
            if (viewModel.CanPerformUpdates)
            {
                viewModel.CommandCache.Edit(o => o.AddOrUpdate(okCommand));
            }

            // define the close button
            CommandOptions closeCommand = new CommandOptions { SortOrder = -1 };
            closeCommand.CommandText.OnNext(_excelStringProvider.Close);

            closeCommand.CommandAction = () =>
            {
                // when the close button is hit the completion message and close message will cause the dialog to close
                _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
            };
            // The close action publishes synchronously on the calling thread, unlike the upgrade
            // action, which publishes from a background task.
            viewModel.CommandCache.Edit(o => o.AddOrUpdate(closeCommand));
        }
    }
}
