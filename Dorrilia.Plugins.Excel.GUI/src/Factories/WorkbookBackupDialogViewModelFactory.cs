/*
 * Runs a dialog that offers to back up the open workbook before another operation goes ahead, and
 * reports the result to that operation. InitialiseSubscriptions binds the view model's message and
 * command caches to its bound collections on the injected scheduler, and turns each command option
 * into a button view model. The five-argument PopulateDataAsync adds a Continue option (SortOrder
 * 0) and a cancel option (SortOrder -1), then calls the one-argument overload. Continue schedules
 * TryBackupAsync, which tries a default backup, then a user-chosen location, and updates the
 * dialog. Cancel publishes a ContinueWithTaskMessage carrying false, Finish publishes one carrying
 * true, and each then sends a close message for the view model's Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Interfaces;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
    /// <summary>
    /// Lookups for -1 on the command cache find the cancel option, which is the one created with
    /// SortOrder -1.
    /// </summary>
    public class
        WorkbookBackupDialogViewModelFactory : ViewModelFactoryBase<WorkbookBackupDialogViewModel>,
            IWorkbookBackupDialogViewModelFactory
    {
        private readonly IExcelStringProvider _excelStringProvider;
        private readonly IBackupCreator _backupCreator;
        private readonly IExcelConnection _excelConnection;
        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// All view model updates made from background work are marshalled through this scheduler.
        /// </summary>
        private readonly IScheduler _scheduler;
        private readonly ILoggingProxy _log;
        /// <summary>
        /// Its FeatureValue is read when the five-argument PopulateDataAsync runs.
        /// </summary>
        private readonly WorkbookBackupFeatureToggle _workbookBackupFeatureToggle;

        public WorkbookBackupDialogViewModelFactory(IExcelStringProvider excelStringProvider,
            IBackupCreator backupCreator,
            IExcelConnection excelConnection,
            IReactiveMessageQueue messageQueue,
            WorkbookBackupFeatureToggle workbookBackupFeatureToggle,
            IScheduler scheduler,
            ILoggingFactory<WorkbookBackupDialogViewModelFactory> loggingProxyFactory)
        {
            _excelStringProvider = excelStringProvider;
            _backupCreator = backupCreator;
            _excelConnection = excelConnection;
            _messageQueue = messageQueue;
            _workbookBackupFeatureToggle = workbookBackupFeatureToggle;
            _scheduler = scheduler;
            _log = loggingProxyFactory.Create();
        }

        /// <summary>
        /// Each yielded IDisposable keeps one cache-to-collection binding alive.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(WorkbookBackupDialogViewModel viewModel)
        {
            // Changes to the message cache reach viewModel.Messages on _scheduler, so the bound
            // collection is only changed there.
            yield return viewModel.MessageCache
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.Messages).Subscribe();

            // The transform builds a fresh CommandViewModel for each option added or updated in
            // the cache.
            yield return
                viewModel.CommandCache.Connect()
                    .Transform(c =>
                    {
                        // The lambdas below capture commandVm so the command can switch its own
                        // IsExecuting flag.
                        CommandViewModel commandVm = new CommandViewModel();

                        // The command can execute only while the option's last CanExecuteCommand
                        // value is true and IsExecuting is false; CombineLatest yields nothing
                        // until both streams have produced a value.
                        commandVm.Command =
                            ReactiveCommand.Create(
                                () =>
                                {
                                    // Keep Execute state true (to avoid double-click), Execute and set Executing state to false again after
                                    commandVm.IsExecuting = true;
                                    // CommandAction is read each time the command runs, so later
                                    // assigning a new action to the same option changes what the
                                    // existing button does.
                                    c.CommandAction();
                                    commandVm.IsExecuting = false;
                                },
                                c.CanExecuteCommand.ObserveOn(_scheduler)
                                    .CombineLatest(
                                        commandVm.WhenAnyValue(o => o.IsExecuting).ObserveOn(_scheduler),
                                        (a, b) => a && !b));

                        // Update the Command UI when the Command Options are updated
                        c.CommandText.ObserveOn(_scheduler).Subscribe(t => commandVm.Text = t);
                        c.IsVisible.ObserveOn(_scheduler).Subscribe(v => commandVm.IsVisible = v);

                        // Figure out if this command is the Default or Cancel
                        if (c.SortOrder == -1)
                        {
                            // The SortOrder -1 option becomes the window's close command, and its
                            // visibility also drives CloseButtonIsVisible.
                            viewModel.CloseCommand = commandVm.Command;
                            c.IsVisible.ObserveOn(_scheduler)
                                .Subscribe(v => viewModel.CloseButtonIsVisible = v);
                            commandVm.IsCancel = true;
                        }
                        else
                        {
                            // Every option other than SortOrder -1, including Continue, is marked
                            // as default.
                            commandVm.IsDefault = true;
                        }

                        return commandVm;
                    })
                    .ObserveOn(_scheduler)
                    .Bind(viewModel.Commands)
                    .Subscribe();
        }

        public override async Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel)
        {
            // The cancel option is present only if it was added before this runs, as the
            // five-argument overload does; otherwise relabelling is skipped.
            Optional<ICommandOptions> cancelCommandOption = viewModel.CommandCache.Lookup(-1);
            if (cancelCommandOption.HasValue)
            {
                cancelCommandOption.Value.CommandText.OnNext(_excelStringProvider.Cancel);
            }

            viewModel.Title = _excelStringProvider.WorkbookCopyTitle;
            // Because the five-argument overload calls this method last, these two true values
            // replace the toggle values it set. For example, with FeatureValue false, CreateBackup
            // is first false and then true.
            viewModel.ShowBackupCheckbox = true;
            viewModel.CreateBackup = true;
            viewModel.CheckBoxText = _excelStringProvider.WorkbookCopyCheckBoxText;

            // Completes without real asynchronous work and always yields true.
            return await Task.FromResult(true);
        }

        public async Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel,
            IWorkbookProxy workbookProxy,
            string dialogDescription,
            string continueMessage,
            string backupFailedMessage)
        {
            viewModel.Description = dialogDescription;
            viewModel.ShowBackupCheckbox = _workbookBackupFeatureToggle.FeatureValue;
            viewModel.CreateBackup = _workbookBackupFeatureToggle.FeatureValue;

            // SortOrder 0 keeps Continue from being treated as the cancel option.
            CommandOptions continueCommand = new CommandOptions() { SortOrder = 0 };
            continueCommand.CommandText.OnNext(_excelStringProvider.Continue);
            continueCommand.CommandAction = () =>
            {
                // The action only queues the backup on _scheduler and discards the task, so
                // IsExecuting falls back at once. Continue stays disabled during the backup
                // because TryBackupAsync pushes false to CanExecuteCommand.
                Scheduler.Schedule(_scheduler,
                    () =>
                    {
                        _ = TryBackupAsync(viewModel,
                            workbookProxy,
                            continueCommand,
                            continueMessage,
                            backupFailedMessage);
                    });
            };
            // Adding the option to the cache runs the transform subscription, which produces its
            // button.
            viewModel.CommandCache.Edit(o => o.AddOrUpdate(continueCommand));

            CommandOptions cancelCommand = new CommandOptions() { SortOrder = -1 };
            cancelCommand.CommandText.OnNext(_excelStringProvider.Cancel);
            cancelCommand.CommandAction = () =>
            {
                // False tells whatever waits on this dialog not to go on with its operation, and
                // then the dialog is asked to close.
                Task.Run(async () =>
                {
                    _messageQueue.Publish(new ContinueWithTaskMessage(viewModel.Id, false));
                    _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
                });
            };
            viewModel.CommandCache.Edit(o => o.AddOrUpdate(cancelCommand));

            // This final call also relabels the cancel option, sets the title and checkbox text,
            // and sets ShowBackupCheckbox and CreateBackup to true.
            return await PopulateDataAsync(viewModel);
        }

        internal virtual async Task TryBackupAsync(WorkbookBackupDialogViewModel viewModel,
            IWorkbookProxy workbookProxy,
            CommandOptions executeCommandOptions,
            string continueMessage,
            string backupFailedMessage)
        {
            // Continue is disabled right away on the calling thread, before any of the queued view
            // model changes run.
            executeCommandOptions.CanExecuteCommand.OnNext(false);

            // Set up Progress bar
            Scheduler.Schedule(_scheduler,
                () =>
                {
                    viewModel.HasProgress = true;
                    viewModel.IsIndeterminate = true;
                    viewModel.Status = _excelStringProvider.StartingBackup;
                    viewModel.ShowBackupCheckbox = false;
                });

            // Backup Workbook
            bool backupSucceeded = false;
            string backupFilePath = string.Empty;

            // CreateBackup is read directly, without going through the scheduler.
            if (viewModel.CreateBackup)
            {
                // The first attempt uses the creator's default location; on success backupFilePath
                // holds the path that was written.
                backupSucceeded = _backupCreator.TryCreateBackup(workbookProxy.FullFilePath, out backupFilePath);

                if (!backupSucceeded)
                {
                    const string backupToDifferentLocationMethodUsedMessage = "TryBackupAndUpgrade: TryShowBackUpSaveAsFileDialog failed for {0}";

                    bool isOk = false;
                    string backupUserSelectedFilePath = string.Empty;

                    // The dialog is hidden while the save-as dialog is open, and the finally block
                    // shows it again even if that call throws.
                    viewModel.Visibility = Visibility.Collapsed;
                    try
                    {
                        // The suggested name is the workbook path with the creator's default
                        // suffix appended. An exception is logged and leaves isOk false, so the
                        // backup counts as failed.
                        isOk = _excelConnection.TryShowBackUpSaveAsFileDialog(_backupCreator.AppendDefaultSuffixToFileName(workbookProxy.FullFilePath), out backupUserSelectedFilePath);
                    }
                    catch (Exception)
                    {
                        _log.Error(string.Format(backupToDifferentLocationMethodUsedMessage, workbookProxy.FullFilePath));
                    }
                    finally
                    {
                        viewModel.Visibility = Visibility.Visible;
                    }

                    if (isOk)
                    {
                        // The user's path is used only if saving the active workbook there
                        // succeeds, and only then does it replace backupFilePath.
                        backupSucceeded = _excelConnection.TryCreateBackupWithSaveActiveWorkbook(backupUserSelectedFilePath);
                        if (backupSucceeded)
                        {
                            backupFilePath = backupUserSelectedFilePath;
                        }
                    }
                }

                if (!backupSucceeded)
                {
                    // This one error is logged when the default attempt fails and the fallback is
                    // declined, throws, or also fails.
                    _log.Error("TryBackupAndUpgrade: Backup failed for " + workbookProxy.FullFilePath);
                }
            }

            // Indicate Backup Success
            Scheduler.Schedule(_scheduler,
                () =>
                {
                    // One of three outcomes is chosen. If the backup succeeded with a known path,
                    // a link is shown and Continue is hidden. If a backup was requested and
                    // failed, Continue becomes Try Again. If no backup was requested, the dialog
                    // closes and the operation goes on. A success with an empty path but
                    // CreateBackup true ends in the Try Again branch.
                    viewModel.IsIndeterminate = false;
                    viewModel.Title = backupSucceeded
                        ? _excelStringProvider.WorkbookCopySucceededTitle
                        : _excelStringProvider.WorkbookCopyErrorTitle;
                    viewModel.Description = backupSucceeded
                        ? _excelStringProvider.WorkbookCopySucceededDescription
                        : _excelStringProvider.WorkbookCopyErrorDescription;
                    viewModel.Progress = 100;
                    viewModel.Status = backupSucceeded
                        ? continueMessage
                        : backupFailedMessage;
                    if (backupSucceeded && !string.IsNullOrEmpty(backupFilePath))
                    {
                        viewModel.ShowBackupLocation = true;
                        viewModel.BackupFilePath = backupFilePath;
                        viewModel.HyperLinkText = backupFilePath;
                        viewModel.HyperLinkPrefix = _excelStringProvider.ConnectionMigrationBackupPrefix;
                        viewModel.HyperLinkCommand = ReactiveCommand.Create(() =>
                        {
                            // The /select switch with the quoted path makes Explorer open the
                            // folder with the backup file highlighted.
                            string arg = $@"/select, ""{backupFilePath}""";

                            Process.Start("explorer.exe", arg);
                        });
                        // Continue is hidden but re-enabled, so its state is ready for another
                        // run.
                        executeCommandOptions.IsVisible.OnNext(false);
                        executeCommandOptions.CanExecuteCommand.OnNext(true);
                        return;
                    }

                    // If could not create backup, show the OK button set to "Try Again"
                    // Clicking on this button does not lead to the perfromance of the operation that triggered the dialog
                    if (viewModel.CreateBackup)
                    {
                        // Try Again runs the same Continue action, which schedules TryBackupAsync
                        // again with the same arguments.
                        executeCommandOptions.CommandText.OnNext(_excelStringProvider.TryAgain);
                        executeCommandOptions.IsVisible.OnNext(true);
                        executeCommandOptions.CanExecuteCommand.OnNext(true);
                        return;
                    }

                    // If opted out of backup, simply close the dialog window
                    executeCommandOptions.IsVisible.OnNext(false);
                    executeCommandOptions.CanExecuteCommand.OnNext(true);
                    // Skipping the backup still tells the waiting operation to continue, through
                    // CloseWindow's true message.
                    CloseWindow(viewModel);
                });

            // Update the cancel button
            Optional<ICommandOptions> updatedExecuteCommand =
                viewModel.CommandCache.Lookup(-1);

            // This runs on the caller's thread in every outcome, including a failed backup. The
            // cancel option is relabelled Finish and given a new action; since the button reads
            // CommandAction when it runs, clicking it now continues with true instead of
            // cancelling.
            if (updatedExecuteCommand.HasValue)
            {
                updatedExecuteCommand.Value.CommandText.OnNext(_excelStringProvider.Finish);
                updatedExecuteCommand.Value.CommandAction = () => 
                {
                    CloseWindow(viewModel);
                };
            }
        }

        /// <summary>
        /// The continue message is published before the close message, in the same order as the
        /// cancel path.
        /// </summary>
        private void CloseWindow(WorkbookBackupDialogViewModel viewModel)
        {
            _messageQueue.Publish(new ContinueWithTaskMessage(viewModel.Id, true));
            _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
        }

        /// <summary>
        /// The levels rise in severity from None at 0 to Error at 2.
        /// </summary>
        internal enum ErrorLevel
        {
            None = 0,
            Warning = 1,
            Error = 2,
        }
    }
}
