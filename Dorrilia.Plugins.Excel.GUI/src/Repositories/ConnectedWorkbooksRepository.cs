/*
 * Tracks the workbooks the add-in has connected to, keyed by workbook name, and keeps that set in
 * step with workbook lifecycle messages from the reactive message queue. When a workbook opens,
 * its detected version is compared with the current connection version to decide between
 * connecting it, showing an incompatibility dialog or disabling the add-in. A connected workbook's
 * sheets are announced before the workbook is cached and initialised. Closing a workbook drops it
 * from the cache and disposes it. Lookups that miss create and cache a dummy workbook, and the
 * save methods set a workbook property and pass the workbook to the serializer under its name.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Messages;
using DynamicData;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Messages;

namespace Dorrilia.Plugins.Excel.GUI.Repositories
{
    internal class ConnectedWorkbooksRepository : IConnectedWorkbooksRepository
    {
        /// <summary>
        /// Keyed by Name, so AddOrUpdate with a workbook whose name is already cached replaces the
        /// earlier entry instead of adding a second one.
        /// </summary>
        internal readonly SourceCache<IConnectedWorkbook, string> ConnectedWorkbooksSourceCache = new SourceCache<IConnectedWorkbook, string>(w => w.Name);
        private readonly IWorkbookVersionDetector _workbookVersionDetector;
        private readonly ICurrentConnectedWorkbookSerializerProxy _currentWorkbookSerializerProxy;
        private readonly ICurrentConnectionVersionProvider _currentConnectionVersionProvider;

        private readonly ICurrentConnectedWorkbookFactoryProxy _currentConnectedWorkbookFactoryProxy;
        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// Guards only the miss path of TryGetConnectedWorkbook, so two callers that miss at the
        /// same time do not both create a dummy.
        /// </summary>
        private readonly Object _cacheLock = new object();

        public ConnectedWorkbooksRepository(
            IWorkbookVersionDetector workbookVersionDetector,
            ICurrentConnectedWorkbookFactoryProxy currentConnectedWorkbookFactoryProxy,
            ICurrentConnectedWorkbookSerializerProxy currentWorkbookSerializerProxy,
            ICurrentConnectionVersionProvider currentConnectionVersionProvider,
            IReactiveMessageQueue messageQueue)
        {
            _workbookVersionDetector = workbookVersionDetector;
            _currentConnectedWorkbookFactoryProxy = currentConnectedWorkbookFactoryProxy;
            _messageQueue = messageQueue;
            _currentWorkbookSerializerProxy = currentWorkbookSerializerProxy;
            _currentConnectionVersionProvider = currentConnectionVersionProvider;
            
            // The open handler is an async lambda passed to Subscribe, so it returns at its first
            // await and its work can finish after later messages have been handled.
            _messageQueue.MessageStream<OnWorkbookOpenedMessage>().Subscribe(async m => await OnWorkbookOpenedAsync(m.WorkbookProxy));
            _messageQueue.MessageStream<WorkbookBeforeCloseMessage>().Subscribe(m => WorkbookBeforeClose(m.WorkbookName));
            // Adds an already built workbook with the same three steps, in the same order, as a
            // successful open in OnWorkbookOpenedAsync.
            _messageQueue.MessageStream<AddConnectedWorkbookMessage>().Subscribe(m =>
            {
                // Sheets are published before the workbook is cached and before
                // InitialiseWorkbookMessage, so subscribers such as ConnectedWorksheetRepository
                // get them ahead of the initialisation request.
                _messageQueue.Publish(new AddConnectedWorksheetsMessage(m.ConnectedWorkbook.ConnectedSheets));
                ConnectedWorkbooksSourceCache.Edit(o => o.AddOrUpdate(m.ConnectedWorkbook));
                _messageQueue.Publish(new InitialiseWorkbookMessage(m.ConnectedWorkbook));
            });
        }

        private void WorkbookBeforeClose(string workbookName)
        {
            var connectedWorkbook = this.ConnectedWorkbooksSourceCache.Lookup(workbookName);
            // Names not in the cache, such as workbooks that were never connected, are ignored.
            if (!connectedWorkbook.HasValue) return;

            // Removed from the cache first and only then disposed if the instance supports it, so
            // later lookups do not return a disposed workbook.
            ConnectedWorkbooksSourceCache.Edit(o => o.Remove(connectedWorkbook.Value));
            (connectedWorkbook.Value as IDisposable)?.Dispose();
        }

        /// <summary>
        /// If no version is detected nothing happens. Example with a current version of Major 2: a
        /// workbook of Major 3 passes the &gt;= check but fails the Major check, so the
        /// incompatibility dialog is shown; a workbook at or above the current version within Major
        /// 2 is built by the factory and connected; a workbook older than the current version
        /// publishes DisableAddInMessage.
        /// </summary>
        internal virtual async Task OnWorkbookOpenedAsync(IWorkbookProxy workbookProxy)
        {
            var result = await _workbookVersionDetector.TryGetVersionAsync(workbookProxy);
            if (result.TryGetValue(out var workbookVersion))
            {
                if (workbookVersion >= _currentConnectionVersionProvider.CurrentVersion)
                {
                    // Reached only when the workbook version is at least the current one, so a
                    // newer version with the same major is accepted and a newer major is not.
                    if (workbookVersion.Major > _currentConnectionVersionProvider.CurrentVersion.Major)
                    {
                        _messageQueue.Publish(CreateShowWorkbookIncompatibleMessage(workbookProxy));
                        return;
                    }

                    // If the factory cannot build a connected workbook, nothing is published and
                    // the cache is unchanged.
                    var workbookResult = await _currentConnectedWorkbookFactoryProxy.TryCreateAsync(workbookProxy);
                    if (workbookResult.TryGetValue(out var connectedWorkbook))
                    {
                        _messageQueue.Publish(new AddConnectedWorksheetsMessage(connectedWorkbook.ConnectedSheets));
                        ConnectedWorkbooksSourceCache.Edit(o => o.AddOrUpdate(connectedWorkbook));

                        _messageQueue.Publish(new InitialiseWorkbookMessage(connectedWorkbook));
                    }
                }
                else
                {
                    _messageQueue.Publish(new DisableAddInMessage());
                }
            }
        }


        /// <summary>
        /// Builds an error dialog with two commands; their SortOrder values, -2 and -1, fix their
        /// order relative to each other.
        /// </summary>
        ShowMessageDialogMessage CreateShowWorkbookIncompatibleMessage(IWorkbookProxy workbookProxy)
        {
            var showMessageDialogMessage = new ShowMessageDialogMessage(Guid.NewGuid());

            showMessageDialogMessage.MessageTypeStream.OnNext(UiMessageType.Error);
            showMessageDialogMessage.TitleStream.OnNext("Workbook Incompatible");
            showMessageDialogMessage.SubtitleStream.OnNext(
                "Your workbook is incompatible with this version of the Excel Add-In.  Upgrade your Add-in to access Dorrilia functionality");
            showMessageDialogMessage.CommandsSourceCache.Edit(o =>
            {
                o.AddOrUpdate(CreateCloseButtonCommandOptions());
                o.AddOrUpdate(CreateUpgradeButtonCommandOptions());
            });

            return showMessageDialogMessage;
        }

        /// <summary>
        /// Command labelled Close with SortOrder -2; running it publishes DisableAddInMessage, the
        /// same message sent for workbooks older than the current version.
        /// </summary>
        ICommandOptions CreateUpgradeButtonCommandOptions()
        {
            var commandOptions = new CommandOptions() {SortOrder = -2};
            commandOptions.IsVisible.OnNext(true);
            commandOptions.CanExecuteCommand.OnNext(true);
            commandOptions.CommandAction = () => { _messageQueue.Publish(new DisableAddInMessage()); };
            commandOptions.CommandText.OnNext("Close");

            return commandOptions;
        }

        /// <summary>
        /// Command labelled Update with SortOrder -1; running it publishes
        /// UpdateAddinAfterCloseMessage.
        /// </summary>
        ICommandOptions CreateCloseButtonCommandOptions()
        {
            var commandOptions = new CommandOptions() {SortOrder = -1};
            commandOptions.IsVisible.OnNext(true);
            commandOptions.CanExecuteCommand.OnNext(true);
            commandOptions.CommandAction = () => { _messageQueue.Publish(new UpdateAddinAfterCloseMessage()); };
            commandOptions.CommandText.OnNext("Update");

            return commandOptions;
        }

        /// <summary>
        /// Always returns true: a miss creates a dummy workbook through the factory and caches it,
        /// keyed by the dummy's Name, so later lookups return that dummy until AddOrUpdate replaces
        /// it with a workbook of the same name.
        /// </summary>
        public bool TryGetConnectedWorkbook(string workbookName, out IConnectedWorkbook connectedWorkbook)
        {
            var existingConnected = this.ConnectedWorkbooksSourceCache.Lookup(workbookName);
            if (existingConnected.HasValue)
            {
                connectedWorkbook = existingConnected.Value;
                return true;
            }
            //Using lock here to check the cache one more time and create a dummy workbook only once
            lock (_cacheLock)
            {
                // Checked again inside the lock because another caller may have added the workbook
                // between the first lookup and taking the lock.
                existingConnected = this.ConnectedWorkbooksSourceCache.Lookup(workbookName);
                if (existingConnected.HasValue)
                {
                    connectedWorkbook = existingConnected.Value;
                    return true;
                }

                var dummyConnectedWorksheet = _currentConnectedWorkbookFactoryProxy.CreateDummy(workbookName);
                ConnectedWorkbooksSourceCache.Edit(o => o.AddOrUpdate(dummyConnectedWorksheet));
                connectedWorkbook = dummyConnectedWorksheet;
                return true;
            }
        }

        /// <summary>
        /// Replaces the workbook's settings and starts serialization keyed by the workbook name;
        /// the method does not wait for the returned task.
        /// </summary>
        public void SaveWorkbookSettings(IConnectedWorkbook connectedWorkbook, IWorkbookSettings workbookSettings)
        {
            connectedWorkbook.WorkbookSettings = workbookSettings;
            _currentWorkbookSerializerProxy.SerializeAsync(connectedWorkbook, connectedWorkbook.Name);
        }

        /// <summary>
        /// Replaces the whole grouped connections collection with the given one before serializing,
        /// in the same way as SaveWorkbookSettings.
        /// </summary>
        public void SaveWorkbookGroupedConnections(IConnectedWorkbook connectedWorkbook, System.Collections.Generic.IEnumerable<IMultiSheetGrouping> multiSheetGrouping)
        {
            connectedWorkbook.GroupedConnections = multiSheetGrouping;
            _currentWorkbookSerializerProxy.SerializeAsync(connectedWorkbook, connectedWorkbook.Name);
        }
    }
}
