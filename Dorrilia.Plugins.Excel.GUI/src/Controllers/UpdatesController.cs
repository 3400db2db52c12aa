/*
 * Looks for application updates through an updater executable located relative to the executing
 * assembly, and installs them on request. CheckForUpdates tells critical updates, ordinary updates
 * and no updates apart, and publishes queue messages that disable the add-in, raise an update
 * notification or show an update prompt. Prompts are published through the scheduler held as the
 * main-thread scheduler. SetDownloadUpdatesFlag and HandleUpdates form a deferred path: once the
 * flag is set, a later HandleUpdates call runs InstallNow, which closes Excel and starts the
 * installer on a background task. All work runs inside the logger's LogAction for the
 * install-updates user action.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading.Tasks;
using Installer.Helpers.Interfaces;
using Dorrilia.CoreLib.Interfaces;
using Installer.Helpers;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using static System.Windows.Forms.Application;
using Dorrilia.Spreadsheet.Excel.Connection;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    public class UpdatesController : IUpdatesController
    {
        private readonly ILoggingProxy _log;
        
        private readonly IAdvInstallerHelper _advInstallerHelper;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IScheduler _mainThreadScheduler;
        private readonly IExcelConnection _excelConnection;

        /// <summary>
        /// Set only by SetDownloadUpdatesFlag; nothing in this class clears it once it is set.
        /// </summary>
        private bool _downloadUpdatesOnClose;

        public UpdatesController(IAdvInstallerHelper advInstallerHelper, IReactiveMessageQueue messageQ, IScheduler scheduler,
            IExcelConnection excelConnection, IInstallerHelpersLoggingFactory<UpdatesController> installerHelpersLoggingFactory)
        {
            _advInstallerHelper = advInstallerHelper;
            _messageQueue = messageQ;
            _mainThreadScheduler = scheduler;
            _excelConnection = excelConnection;
            _log = installerHelpersLoggingFactory.Create();
        }


        /// <summary>
        /// startUp and showDialog only change which messages are published. For example, when an
        /// ordinary update is found with both flags true, only the notification-changed message
        /// goes out, because startUp is checked first. A critical update always shows the prompt,
        /// whatever showDialog is.
        /// </summary>
        public void CheckForUpdates(bool startUp = false, bool showDialog = false)
        {
            _log.LogAction(UserActions.InstallUpdates,
                async () =>
                {
                    var executingAssembly = Assembly.GetExecutingAssembly();
                    var updaterPath = _advInstallerHelper.GetUpdaterModulePath(executingAssembly);

                    // A missing updater disables the check-for-updates feature through a stateful
                    // message and stops before either update check runs.
                    if (!File.Exists(updaterPath))
                    {
                        _messageQueue.PublishStateful(new DisabledCheckForUpdatesMessage(true));
                        _log.Error($"No Updater.exe at executing location. No updates checked: {updaterPath}");
                        return;
                    }

                    // The critical check runs first; the ordinary check is awaited only when it
                    // returns false.
                    if (await _advInstallerHelper.RunCriticalCheckUpdates(updaterPath))
                    {
                        // For critical updates, the add-in is disabled before the prompt is
                        // scheduled.
                        _messageQueue.Publish(new DisableAddInMessage());
                        if (startUp)
                        {
                            _messageQueue.PublishStateful(new CheckForUpdatesNotificationChangedMessage(true));
                        }

                        _mainThreadScheduler.Schedule(() =>
                        {
                            _messageQueue.Publish(
                                new ShowUpdateAvailablePromptMessage(Guid.NewGuid(), UpdatePromptType.Normal,
                                    true));
                        });
                    }
                    else if (await _advInstallerHelper.RunCheckUpdates(updaterPath))
                    {
                        if (startUp)
                        {
                            _messageQueue.PublishStateful(new CheckForUpdatesNotificationChangedMessage(true));
                        }
                        else if (showDialog)
                        {
                            _mainThreadScheduler.Schedule(() =>
                            {
                                _messageQueue.Publish(
                                    new ShowUpdateAvailablePromptMessage(Guid.NewGuid(), UpdatePromptType.Normal,
                                        true));
                            });
                        }
                    }
                    else
                    {
                        // With no update, a prompt of type None is shown only when showDialog is
                        // set, so a silent check leaves just this log entry.
                        _log.Info("CheckForUpdates No Updates Found");
                        if (showDialog)
                        {
                            _mainThreadScheduler.Schedule(() =>
                            {
                                _messageQueue.Publish(
                                    new ShowUpdateAvailablePromptMessage(Guid.NewGuid(), UpdatePromptType.None,
                                        true));
                            });
                        }
                    }
                });
        }

        public void HandleUpdates()
        {
            _log.LogAction(UserActions.InstallUpdates, async () =>
            {
                // Does nothing unless SetDownloadUpdatesFlag has been called on this instance.
                if (_downloadUpdatesOnClose)
                {
                    InstallNow();
                }
            });
        }

        public void InstallNow()
        {
            _log.Info("InstallNow started.");
            _log.LogAction(UserActions.InstallUpdates, () =>
            {
                // Excel is closed before the installer starts. The null-conditional skips this
                // step when no connection was supplied.
                _excelConnection?.CloseExcel(true);
                var executingAssembly = Assembly.GetExecutingAssembly();
                var updaterPath = _advInstallerHelper.GetUpdaterModulePath(executingAssembly);
                // ExecutablePath comes from the statically imported Windows Forms Application
                // class and is the host process's executable path. The task is started but not
                // awaited, so InstallNow returns while the installer is still running.
                Task.Run(() => _advInstallerHelper.InstallNow(updaterPath, ExecutablePath));
                    
            });
        }

        public void SetDownloadUpdatesFlag()
        {
            _downloadUpdatesOnClose = true;
        }
    }
}
