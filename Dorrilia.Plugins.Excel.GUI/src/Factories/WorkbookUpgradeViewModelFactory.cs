/*
 * Runs the dialog that upgrades a connected workbook, with an optional backup first. The
 * parameterless PopulateDataAsync puts the view model into an indeterminate "getting version"
 * state. The two-argument overload then calls HasErrorsAsync, which registers the close command
 * with SortOrder -1 and checks for blocking conditions. It next detects the workbook version and
 * adds an OK command with SortOrder 0. OK schedules TryBackupAndUpgradeAsync, which backs up and
 * upgrades the workbook, shows the result, and rewires the close command so that a failed upgrade
 * is rolled back from the backup. Most view-model changes are posted through the injected
 * scheduler, and InitialiseSubscriptions binds the message and command caches into the collections
 * the view displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Extensions;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Integrations.Connection.Enumerations;
using Dorrilia.Integrations.Connection.Interfaces;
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
  public class WorkbookUpgradeViewModelFactory : ViewModelFactoryBase<WorkbookBackupDialogViewModel>,
                                                 IWorkbookUpgradeViewModelFactory
  {
    private readonly IConnectionSupportLevelProvider _connectionSupportLevelProvider;
    private readonly IExcelStringProvider _excelStringProvider;
    private readonly IConnectedWorkbookUpgrader _connectedWorkbookUpgrader;
    private readonly IBackupCreator _backupCreator;
    private readonly IBackupRestore _backupRestore;
    private readonly IWorkbookVersionDetector _workbookVersionDetector;
    private readonly IReactiveMessageQueue _messageQueue;
    private readonly IScheduler _scheduler;
    private readonly ILoggingProxy _log;
    private readonly IExcelConnection _excelConnection;
    private readonly WorkbookBackupFeatureToggle _workbookBackupFeatureToggle;

    public WorkbookUpgradeViewModelFactory(
        IConnectionSupportLevelProvider connectionSupportLevelProvider,
        IExcelStringProvider excelStringProvider,
        IConnectedWorkbookUpgrader connectedWorkbookUpgrader,
        IBackupCreator backupCreator,
        IBackupRestore backupRestore,
        IWorkbookVersionDetector workbookVersionDetector,
        IReactiveMessageQueue messageQueue,
        WorkbookBackupFeatureToggle workbookBackupFeatureToggle,
        IScheduler scheduler,
        ILoggingFactory<WorkbookUpgradeViewModelFactory> loggingProxyFactory,
        IExcelConnection excelConnection)
    {
      _connectionSupportLevelProvider = connectionSupportLevelProvider;
      _excelStringProvider = excelStringProvider;
      _connectedWorkbookUpgrader = connectedWorkbookUpgrader;
      _backupCreator = backupCreator;
      _backupRestore = backupRestore;
      _workbookVersionDetector = workbookVersionDetector;
      _messageQueue = messageQueue;
      _scheduler = scheduler;
      _log = loggingProxyFactory.Create();
      _excelConnection = excelConnection;
      _workbookBackupFeatureToggle = workbookBackupFeatureToggle;
    }

    /// <summary>
    /// This is an iterator, so each subscription is created only when the caller enumerates the
    /// result. Each yielded IDisposable ends one cache-to-collection binding.
    /// </summary>
    protected override IEnumerable<IDisposable> InitialiseSubscriptions(WorkbookBackupDialogViewModel viewModel)
    {
      yield return viewModel.MessageCache
        .Connect()
        .ObserveOn(_scheduler)
        .Bind(viewModel.Messages)
        .Subscribe();

      // Each ICommandOptions in the cache becomes a CommandViewModel. The view model's text,
      // visibility and enabled state follow the options' observables on the scheduler.
      yield return viewModel.CommandCache
          .Connect()
          .Transform(c =>
          {
            CommandViewModel vm = new CommandViewModel();

            // The command can run only while CanExecuteCommand is true and IsExecuting is false.
            // IsExecuting wraps a synchronous CommandAction call, so it blocks re-entry only while
            // that call runs. The OK action merely schedules the upgrade, so
            // TryBackupAndUpgradeAsync disables OK itself through CanExecuteCommand.
            vm.Command = ReactiveCommand.Create(
                () =>
                {
                  vm.IsExecuting = true;
                  c.CommandAction();
                  vm.IsExecuting = false;
                },
                c.CanExecuteCommand.ObserveOn(_scheduler)
                    .CombineLatest(vm.WhenAnyValue(o => o.IsExecuting)
                                    .ObserveOn(_scheduler),
                            (a, b) => a && !b));

            c.CommandText
                .ObserveOn(_scheduler)
                .Subscribe(t => vm.Text = t);

            c.IsVisible
                .ObserveOn(_scheduler)
                .Subscribe(v => vm.IsVisible = v);

            // SortOrder -1 marks the close/cancel command. It becomes the dialog's CloseCommand,
            // drives the close button's visibility and is the cancel button. Every other command,
            // such as OK with SortOrder 0, becomes the default button.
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
    }

    /// <summary>
    /// Sets the waiting state shown before the workbook is examined. It completes synchronously and
    /// always reports true.
    /// </summary>
    public override Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel)
    {
      viewModel.Title = _excelStringProvider.ConnectionMigrationTitle;
      viewModel.HasProgress = true;
      viewModel.IsIndeterminate = true;
      viewModel.Status = _excelStringProvider.GettingConnectionVersion;
      viewModel.ShowBackupCheckbox = false;
      viewModel.CreateBackup = true;
      viewModel.Visibility = Visibility.Visible;

      return Task.FromResult(true);
    }

    /// <summary>
    /// Returns false when HasErrorsAsync reports Error or the version cannot be read. A Warning
    /// result does not stop the flow here.
    /// </summary>
    public async Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel, IWorkbookProxy workbookProxy)
    {
      ErrorLevel errorLevel = await HasErrorsAsync(viewModel, workbookProxy);

      if (errorLevel == ErrorLevel.Error)
      {
        return false;
      }

      ResultWrapper<Version> result = await _workbookVersionDetector.TryGetVersionAsync(workbookProxy);

      if (result.TryGetValue(out Version version))
      {
        _scheduler.Schedule(() =>
        {
          viewModel.Status =
              $"{(version.Major == 0 ? "Legacy" : version.ToString(3))} {_excelStringProvider.VersionDetected}";
          viewModel.HasProgress = false;
          viewModel.IsIndeterminate = false;
        });

        CommandOptions okCommand = new CommandOptions { SortOrder = 0 };
        okCommand.CommandText.OnNext(_excelStringProvider.Ok);
        // Pressing OK posts the whole backup-and-upgrade run to the scheduler. It passes the OK
        // options so that the run can disable and later hide this same command.
        okCommand.CommandAction = () => _scheduler.Schedule(() => TryBackupAndUpgradeAsync(viewModel, workbookProxy, version, okCommand));

        // Before the upgrade, the close command registered under key -1 is relabelled Cancel.
        Optional<ICommandOptions> cancelCommand = viewModel.CommandCache.Lookup(-1);

        if (cancelCommand.HasValue)
        {
          cancelCommand.Value.CommandText.OnNext(_excelStringProvider.Cancel);
        }

        viewModel.CommandCache.Edit(o => o.AddOrUpdate(okCommand));

        viewModel.Title = _excelStringProvider.ConnectionMigrationTitle;
        // The prompt is built as: upgrade text, a newline, the backup text (only when the backup
        // toggle is on), then the click-OK text. The same toggle decides whether the backup
        // checkbox is shown and whether it starts checked.
        viewModel.Description = $"{_excelStringProvider.ConnectionMigrationPromptForUpgrade}\n{(_workbookBackupFeatureToggle.FeatureValue ? _excelStringProvider.ConnectionMigrationPromptForBackup : "")}{_excelStringProvider.ConnectionMigrationPromptClickOk}";
        viewModel.CheckBoxText = _excelStringProvider.ConnectionMigrationBackupCheckboxText;
        viewModel.ShowBackupCheckbox = _workbookBackupFeatureToggle.FeatureValue;
        viewModel.CreateBackup = _workbookBackupFeatureToggle.FeatureValue;

        return true;
      }

      // Version detection failed, so the dialog switches to an error state and no OK command is
      // added.
      _scheduler.Schedule(() =>
      {
        viewModel.HasProgress = false;
        viewModel.IsIndeterminate = false;
        viewModel.MessageType = UiMessageType.Error;
        viewModel.Title = _excelStringProvider.ConnectionMigrationErrorTitle;
        viewModel.Description = _excelStringProvider.ErrorGettingConnectionVersion;
      });

      return false;
    }

    /// <summary>
    /// Runs once per OK press. The backup is attempted only when CreateBackup is set, and the
    /// upgrade runs whether or not the backup succeeded.
    /// </summary>
    internal virtual async Task TryBackupAndUpgradeAsync(
        WorkbookBackupDialogViewModel viewModel,
        IWorkbookProxy workbookProxy,
        Version version,
        CommandOptions executeCommandOptions)
    {
      // Disables OK for the length of the run. It is re-enabled but hidden at the end.
      executeCommandOptions.CanExecuteCommand.OnNext(false);

      _scheduler.Schedule(() =>
          {
            viewModel.HasProgress = true;
            viewModel.IsIndeterminate = true;
            viewModel.Status = _excelStringProvider.ConnectionMigrationInProgress;
            viewModel.ShowBackupCheckbox = false;
          });

      bool backupSucceeded = false;
      string backupFilePath = string.Empty;

      if (viewModel.CreateBackup)
      {
        // The default location is tried first. The save dialog below is the fallback.
        backupSucceeded = _backupCreator.TryCreateBackup(workbookProxy.FullFilePath, out backupFilePath);

        if (!backupSucceeded)
        {
          // Unable to create backup in default location (ex. default location not writable)
          bool isSaveDialogShown = false;
          string destinationBackupFilePath = string.Empty;

          // The dialog is hidden while the save dialog is open. The finally block makes it visible
          // again even when the save dialog throws.
          viewModel.Visibility = Visibility.Collapsed;
          try
          {
            // Show Save File Dialog
            isSaveDialogShown = _excelConnection.TryShowBackUpSaveAsFileDialog(_backupCreator.AppendDefaultSuffixToFileName(workbookProxy.FullFilePath), out destinationBackupFilePath);
          }
          catch (Exception)
          {
            _log.Error($"TryBackupAndUpgrade: TryShowBackUpSaveAsFileDialog failed for {workbookProxy.FullFilePath}");
          }
          finally
          {
            viewModel.Visibility = Visibility.Visible;
          }

          // No exception case
          if (isSaveDialogShown)
          {
            // The save runs only if the dialog returned true with a destination. backupFilePath
            // changes only on success, so a failed fallback leaves backupSucceeded false.
            backupSucceeded = _excelConnection.TryCreateBackupWithSaveActiveWorkbook(destinationBackupFilePath);
            if (backupSucceeded)
            {
              backupFilePath = destinationBackupFilePath;
            }
          }
        }

        // A failed backup is only logged. The upgrade still goes ahead.
        if (!backupSucceeded)
        {
          _log.Error($"TryBackupAndUpgrade: Backup failed for {workbookProxy.FullFilePath}");
        }
      }

      ResultWrapper<IConnectedWorkbook> upgradeResult
          = await _connectedWorkbookUpgrader.TryUpgradeAsync(workbookProxy, version);

      // connectedWorkbook is captured here and used later by the close action to register the
      // upgraded workbook.
      bool upgradeSucceeded = upgradeResult.TryGetValue(out IConnectedWorkbook connectedWorkbook);

      // On success, the add-in is enabled and the update notification is cleared. Either way, the
      // title and description follow the outcome. Example: upgrade succeeded with no backup gives
      // the "no backup" success description, while a failed upgrade always gives the error
      // description.
      _scheduler.Schedule(() =>
      {
        viewModel.IsIndeterminate = false;

        if (!upgradeSucceeded)
        {
          viewModel.MessageType = UiMessageType.Error;
        }
        else
        {
          viewModel.HasProgress = true;
          viewModel.Status = _excelStringProvider.WorkbookMigrationCompletedSuccessfully;

          _messageQueue.Publish(new EnableAddInMessage());
          _messageQueue.Publish(new WorkbookUpdateNotificationChangedMessage(false));
        }

        viewModel.Title = upgradeSucceeded ? _excelStringProvider.ConnectionMigrationSucceededTitle : _excelStringProvider.ConnectionMigrationErrorTitle;
        viewModel.Description = upgradeSucceeded ?
          backupSucceeded ? _excelStringProvider.ConnectionMigrationSucceededWithBackupDescription : _excelStringProvider.ConnectionMigrationSucceededNoBackupDescription
          : _excelStringProvider.ConnectionMigrationErrorDescription;

        // The backup link appears only for a successful backup with a non-empty path. Clicking it
        // opens Explorer with the backup file selected, and the path is quoted so spaces survive.
        if (backupSucceeded && !string.IsNullOrEmpty(backupFilePath))
        {
          viewModel.ShowBackupLocation = true;
          viewModel.BackupFilePath = backupFilePath;
          viewModel.HyperLinkText = backupFilePath;
          viewModel.HyperLinkPrefix = _excelStringProvider.ConnectionMigrationBackupPrefix;
          viewModel.HyperLinkCommand = ReactiveCommand.Create(() =>
          {
            string arg = "/select, \"" + backupFilePath + "\"";
            System.Diagnostics.Process.Start("explorer.exe", arg);
          });
        }
      });

      // Hides OK after the single run. CanExecute is set back to true, but the button stays
      // invisible.
      executeCommandOptions.IsVisible.OnNext(false);
      executeCommandOptions.CanExecuteCommand.OnNext(true);

      // The close command is replaced so that closing also handles the outcome of this run. It
      // uses the backup and upgrade results captured above.
      Optional<ICommandOptions> closeCommand = viewModel.CommandCache.Lookup(-1);

      if (closeCommand.HasValue)
      {
        closeCommand.Value.CommandText.OnNext(_excelStringProvider.Close);
        closeCommand.Value.CommandAction = () =>
        {
          _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));

          // Restore from backup file on failure
          if (backupSucceeded && !string.IsNullOrEmpty(backupFilePath) && !upgradeSucceeded)
          {
            _log.Info("Attempting To Restore BackupFile - Closing active workbook...");
            _excelConnection.CloseActiveWorkbook();
            _log.Info("Attempting To Restore BackupFile - Restoring backup...");

            if (_backupRestore.TryRestoreBackup(backupFilePath, out string originalFilePath))
            {
              _log.Info("Attempting To Restore BackupFile - Opening restored workbook...");
              _excelConnection.OpenExistingWorkbook(originalFilePath);
              _log.Info("Attempting To Restore BackupFile - Restore Complete");
            }
            else
            {
              DorriliaMessageBox.Show(null, _excelStringProvider.BackupRestoreFailedError);
            }
          }

          // A non-null connectedWorkbook means the upgrade produced a result, which is handed to
          // the rest of the add-in once the dialog closes.
          if (connectedWorkbook != null)
          {
            _messageQueue.Publish(new AddConnectedWorkbookMessage(connectedWorkbook));
          }
        };
      }
    }
    /// <summary>
    /// Only Error stops PopulateDataAsync. Warning is returned for sheets whose support level is
    /// Warning or Error, and None means nothing was found.
    /// </summary>
    internal enum ErrorLevel
    {
      None = 0,
      Warning,
      Error
    }
    /// <summary>
    /// Registers the close command first so that every outcome, including the error states below,
    /// has a way out. That command disables the add-in and closes the dialog. The checks run in a
    /// fixed order, and the first match decides the result. So a workbook with a legacy connection
    /// returns Warning even if its structure is protected.
    /// </summary>
    internal virtual async Task<ErrorLevel> HasErrorsAsync(WorkbookBackupDialogViewModel viewModel, IWorkbookProxy workbookProxy)
    {
      CommandOptions closeCommand = new CommandOptions { SortOrder = -1 };
      closeCommand.CommandText.OnNext(_excelStringProvider.Close);
      closeCommand.CommandAction = () =>
      {
        _messageQueue.Publish(new DisableAddInMessage());
        _messageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
      };
      viewModel.CommandCache.Edit(o => o.AddOrUpdate(closeCommand));

      // The support levels are put into a list because the checks below enumerate them twice.
      List<(IWorksheetProxy, ConnectionSupportLevel)> worksheetSupportLevels =
          (await _connectionSupportLevelProvider.GetConnectionSupportLevelsAsync(workbookProxy)).ToList();

      if (worksheetSupportLevels.Any(o => o.Item2 == ConnectionSupportLevel.Warning ||
                                          o.Item2 == ConnectionSupportLevel.Error))
      {
        _scheduler.Schedule(() =>
        {
          viewModel.MessageType = UiMessageType.Error;
          viewModel.HasProgress = false;
          viewModel.IsIndeterminate = false;
          viewModel.Title = _excelStringProvider.ConnectionMigrationErrorTitle;
          viewModel.Description = _excelStringProvider.ContainsLegacyConnection;
        });

        return ErrorLevel.Warning;
      }

      if (workbookProxy.IsStructureProtected)
      {
        _scheduler.Schedule(() =>
        {
          viewModel.MessageType = UiMessageType.Error;
          viewModel.HasProgress = false;
          viewModel.IsIndeterminate = false;
          viewModel.Title = _excelStringProvider.ConnectionMigrationErrorTitle;
          viewModel.Description = _excelStringProvider.WorkbookProtected;
        });

        return ErrorLevel.Error;
      }

      // An unsupported sheet blocks the upgrade only when its contents are protected. An
      // unprotected unsupported sheet passes.
      if (worksheetSupportLevels.Any(o => o.Item2 == ConnectionSupportLevel.Unsupported &&
                                          o.Item1.IsContentsProtected))
      {
        _scheduler.Schedule(() =>
        {
          viewModel.MessageType = UiMessageType.Error;
          viewModel.HasProgress = false;
          viewModel.IsIndeterminate = false;
          viewModel.Title = _excelStringProvider.ConnectionMigrationErrorTitle;
          viewModel.Description = _excelStringProvider.WorksheetProtected;
        });

        return ErrorLevel.Error;
      }

      return ErrorLevel.None;
    }
  }
}
