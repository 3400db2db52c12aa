/*
 * Builds the About dialog's view model by wiring its commands and filling its list of component
 * rows with version, Windows, Excel, runtime, session and add-in details. PopulateDataAsync
 * creates every command first, then fills the rows without waiting, using a version row whose
 * supported flag is not yet known. It then awaits the version-support check and replaces that
 * first row with the result. Each command closes the dialog by publishing a close message keyed by
 * the view model's Id, and then opens a page or the log file, or requests an update check. A
 * missing log file leads to a separate warning dialog that the factory builds itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Factories
{
	public class AboutDialogViewModelFactory : ViewModelFactoryBase<AboutViewModel>, IAboutDialogViewModelFactory
	{
		private readonly IScheduler _scheduler;
		private readonly IReactiveMessageQueue _reactiveMessageQueue;
		private readonly IApplicationVersionController _appVersionController;
		private readonly ISupportInfoProvider _supportInfoProvider;
		private readonly ILoggingProxy _log;

		/// <summary>
		/// Keeps the injected services for use by the command handlers, and creates the logger once
		/// from its factory.
		/// </summary>
		public AboutDialogViewModelFactory(IScheduler scheduler, IReactiveMessageQueue reactiveMessageQueue, IApplicationVersionController appVersionController,
			ISupportInfoProvider supportInfoProvider, ILoggingFactory<AboutDialogViewModelFactory>loggingFactory)
		{
			_scheduler = scheduler;
			_reactiveMessageQueue = reactiveMessageQueue;
			_appVersionController = appVersionController;
			_supportInfoProvider = supportInfoProvider;
			_log = loggingFactory.Create();
		}

		/// <summary>
		/// Yields one no-op disposable, because this view model needs no event subscriptions.
		/// </summary>
		protected override IEnumerable<IDisposable> InitialiseSubscriptions(AboutViewModel viewModel)
		{
			yield return Disposable.Empty;
		}

		public override async Task<bool> PopulateDataAsync(AboutViewModel viewModel)
		{
			// Each lambda captures viewModel, so that its Id identifies which dialog the close
			// message targets when the command runs later.
			viewModel.CloseDialogCommand = ReactiveCommand.Create(() => _reactiveMessageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id)));
			viewModel.OpenDorriliaWebPage = new ActionCommand(() => OpenDorriliaPageCommandImplementation(viewModel));
			viewModel.OpenHelpCommand = new ActionCommand(() => OpenAddInHelpPageCommandImplementation(viewModel));
			viewModel.OpenLogsFolderCommand = new ActionCommand(() => OpenLogFolderCommandImplementation(viewModel));
			// The rows are shown straight away with a placeholder version row, so the dialog is
			// fully populated before the async support check finishes.
			viewModel.Components = new ObservableCollection<ComponentInfo>(GetComponentInfos(viewModel));
			// Writing to index 0 depends on GetComponentInfos putting the version row first, and
			// the ObservableCollection reports it as a replace. If IsVersionSupported throws, the
			// exception leaves this method after the placeholder rows are already set.
			viewModel.Components[0] = await GetVersionInfoAsync(viewModel);
			
			return true;
		}

		/// <summary>
		/// The row order is fixed: version, OS major, updater flag, OS build, Excel version,
		/// runtime version, session ids and add-ins. The last two join their lists with newlines,
		/// so an empty list gives an empty value.
		/// </summary>
		private ComponentInfo[] GetComponentInfos(AboutViewModel viewModel)
		{
			ComponentInfo[] infos = {
				GetVersionInfoDefaults(viewModel),
				new ComponentInfo(UIStrings.AboutDlg_WindowsVersionHeader, _supportInfoProvider.GetOsMajor(), true),
				new ComponentInfo(UIStrings.AboutDlg_HasUpdater, _appVersionController.CanPerformUpdates.ToString(), true),
				new ComponentInfo(UIStrings.AboutDlg_WindowsBuildHeader, _supportInfoProvider.GetOsBuild(), true),
				new ComponentInfo(UIStrings.AboutDlg_ExcelVersionHeader, _supportInfoProvider.GetExcelVersion(), true),
				new ComponentInfo(UIStrings.AboutDlg_CLR_BuildHeader, _supportInfoProvider.GetCLRVersion(), true),
				new ComponentInfo(UIStrings.AboutDlg_SessionId, string.Join(Environment.NewLine, _supportInfoProvider.GetSessionIds())),
				new ComponentInfo(UIStrings.AboutDlg_AddInsHeader, string.Join(Environment.NewLine, _supportInfoProvider.GetExcelAddIns()))
			};

			return infos;
		}

		/// <summary>
		/// Runs from the version row's upgrade link. It asks for an update check with the flag set
		/// to true, then closes this dialog.
		/// </summary>
		private void NotSupportedCommandImplementation(AboutViewModel viewModel)
		{
			_reactiveMessageQueue.Publish(new CheckForUpdatesMessage(true));
			_reactiveMessageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
		}

		/// <summary>
		/// The dialog is closed before the page opens. Process.Start receives the URL string from
		/// the resources.
		/// </summary>
		private void OpenDorriliaPageCommandImplementation(AboutViewModel viewModel)
		{
			_reactiveMessageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
			Process.Start(GUIStringsRes.URL_Dorrilia);
		}

		private void OpenLogFolderCommandImplementation(AboutViewModel viewModel)
		{
			_reactiveMessageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));

			// The path is extended only when it does not already contain the suffix. For example,
			// a folder path "C:\Logs" becomes "C:\Logs\log.txt", while a path that contains
			// "\log.txt" anywhere is left unchanged.
			const string logFilePathSuffix = @"\log.txt";

			// The log path is looked up for the current application version, so each version
			// resolves its own appender path.
			var logFilePath = _log.GetRollingFileAppenderFilePath(_appVersionController.CurrentApplicationVersion());
			
			if (!logFilePath.Contains(logFilePathSuffix))
			{
				logFilePath += logFilePathSuffix;
			}

			// An existing file is opened through Process.Start. Otherwise a warning dialog is
			// published, and by then the About dialog has already been closed.
			if (File.Exists(logFilePath))
			{
				Process.Start(logFilePath);
			}
			else
			{
				// Show dialog to say log file not found
				_reactiveMessageQueue.Publish(CreateLogFileMissingMessage());
			}
		}

		/// <summary>
		/// Create the dialog that shows is the log file is missing
		/// </summary>
		/// <returns>A <see cref="ShowMessageDialogMessage"/> for the dialog</returns>
		private ShowMessageDialogMessage CreateLogFileMissingMessage()
		{
			// A new Guid gives the warning dialog its own identity, separate from the About
			// dialog's Id.
			var showMessageDialogMessage = new ShowMessageDialogMessage(Guid.NewGuid());

			showMessageDialogMessage.MessageTypeStream.OnNext(UiMessageType.Warning);
			showMessageDialogMessage.TitleStream.OnNext("Log Folder Not Found");
			showMessageDialogMessage.SubtitleStream.OnNext("There is no log file because you haven’t signed into the add-in yet");

			showMessageDialogMessage.CommandsSourceCache.Edit(o => o.AddOrUpdate(CreateCloseButtonCommandOptions()));
			
			return showMessageDialogMessage;
		}

		/// <summary>
		/// Builds the options for a single button that is visible, enabled and labelled "Close".
		/// </summary>
		private ICommandOptions CreateCloseButtonCommandOptions()
		{
			var buttonCommandOptions = new CommandOptions()
			{
				// Set the order of buttons, as appear in the subscriber, i.e higher number to appear last. Set this to -2 so it
				// appears at the end
				SortOrder = -2
			};

			buttonCommandOptions.IsVisible.OnNext(true);
			buttonCommandOptions.CanExecuteCommand.OnNext(true);
			buttonCommandOptions.CommandText.OnNext("Close");

			return buttonCommandOptions;
		}

		private void OpenAddInHelpPageCommandImplementation(AboutViewModel viewModel)
		{
			_reactiveMessageQueue.PublishStateful(new CloseMessageDialogMessage(viewModel.Id));
			Process.Start(GUIStringsRes.URL_AddIn_Help);
		}

		/// <summary>
		/// Both branches read the current version and await the same support check. Only when
		/// updates can be performed does the row also get the upgrade link text and an action that
		/// runs NotSupportedCommandImplementation.
		/// </summary>
		private async Task<ComponentInfo> GetVersionInfoAsync(AboutViewModel viewModel)
		{
			ComponentInfo info;
			if (_appVersionController.CanPerformUpdates)
			{
				var version = _appVersionController.CurrentApplicationVersion();
				var supported = await _appVersionController.CurrentApplicationVersionChecker().IsVersionSupported(version);

				info = new ComponentInfo(UIStrings.AboutDlg_ApplicationVersion, version.ToString(), supported,
					UIStrings.AboutDlg_UpgradeLinkText,
					() => NotSupportedCommandImplementation(viewModel));
			}
			else
			{
				var version = _appVersionController.CurrentApplicationVersion();
				var supported = await _appVersionController.CurrentApplicationVersionChecker().IsVersionSupported(version);

				info = new ComponentInfo(UIStrings.AboutDlg_ApplicationVersion, version.ToString(), supported);
			}

			return info;
		}

		/// <summary>
		/// This is the synchronous placeholder for row 0. When updates are possible it passes null
		/// for supported, so the support state stays unknown until GetVersionInfoAsync replaces the
		/// row; otherwise it uses the shorter constructor.
		/// </summary>
		private ComponentInfo GetVersionInfoDefaults(AboutViewModel viewModel)
		{
			if (!_appVersionController.CanPerformUpdates)
			{
				return new ComponentInfo(UIStrings.AboutDlg_ApplicationVersion, _appVersionController.CurrentApplicationVersion().ToString());
			}

			return new ComponentInfo(UIStrings.AboutDlg_ApplicationVersion, _appVersionController.CurrentApplicationVersion().ToString(),
				null,
				UIStrings.AboutDlg_UpgradeLinkText,
				() => NotSupportedCommandImplementation(viewModel));
		}
	}
}
