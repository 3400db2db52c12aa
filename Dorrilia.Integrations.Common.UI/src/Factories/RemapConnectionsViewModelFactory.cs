/*
 * Builds the dialog that lists connections waiting to be remapped. Initialisation binds the
 * connection and command caches to the view model's collections on the scheduler and listens for
 * the message that hides this dialog. The standard population sets the texts and adds a Close
 * command. The overload taking connections fills the connection cache, with one row per group or
 * per ungrouped connection. Each row gets a Remap command that publishes a remap request and is
 * disabled once an OnConnectionsRemappedMessage names that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Connection.Interfaces;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Factories
{
    public class RemapConnectionsViewModelFactory : ViewModelFactoryBase<ConnectionsDialogViewModel>, IRemapConnectionsViewModelFactory 
    {
        private readonly IConnectionTracker _connectionTracker;
        private readonly IConnectionViewModelFactory _connectionViewModelFactory;
        private readonly ICommandViewModelFactory _commandViewModelFactory;
        private readonly ISharedStringProvider _sharedStringProvider;
        private readonly IScheduler _scheduler;
        private readonly IReactiveMessageQueue _messageQueue;

        /// <inheritdoc />
        public RemapConnectionsViewModelFactory(IConnectionTracker connectionTracker, IConnectionViewModelFactory connectionViewModelFactory,
            ICommandViewModelFactory commandViewModelFactory, ISharedStringProvider sharedStringProvider,
            IScheduler scheduler, IReactiveMessageQueue messageQueue)
        {
            _connectionTracker = connectionTracker;
            _connectionViewModelFactory = connectionViewModelFactory;
            _commandViewModelFactory = commandViewModelFactory;
            _sharedStringProvider = sharedStringProvider;
            _scheduler = scheduler;
            _messageQueue = messageQueue;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(ConnectionsDialogViewModel viewModel)
        {
            // This subscription is kept in CloseDialogCallBackDisposable instead of being yielded,
            // so it can dispose itself. Hide messages for other dialog ids are ignored. For a
            // match, it disposes itself before publishing CloseDialogWindowMessage, so the window
            // close is requested only once.
            viewModel.CloseDialogCallBackDisposable.Disposable = _messageQueue.MessageStream<HideRemapConnectionsDialogMessage>()
                .Subscribe(o =>
                {
                    if (o.Guid != viewModel.Id)
                    {
                        return;
                    }
                    viewModel.CloseDialogCallBackDisposable.Dispose();
                    _messageQueue.PublishStateful(new CloseDialogWindowMessage(o.Guid));
                });
            
            yield return viewModel.ConnectionsSourceCache
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.Connections)
                .Subscribe();

            // Within this cache, SortOrder -1 marks the Close command built by
            // GetCloseCommandOptions. Seeing it shows the close button and exposes its command as
            // CloseCommand, and every command still reaches Commands.
            yield return viewModel.CommandCache.Connect()
                .Transform(c =>
                {
                    var command = _commandViewModelFactory.Create(c);

                    if (c.SortOrder != -1)
                    {
                        return command;
                    }
                    
                    viewModel.CloseButtonIsVisible = true;
                    viewModel.CloseCommand = command.Command;
                    
                    return command;
                })
                .ObserveOn(_scheduler)
                .Bind(viewModel.Commands)
                .Subscribe();

            // The connection count fills the first placeholder of the shared UnmappedConnections_0
            // string, so 3 rows give that text with 3 substituted.
            yield return viewModel.WhenAnyValue(vm => vm.Connections.Count)
                .ObserveOn(_scheduler)
                .Subscribe(i => viewModel.AvailableConnectionCount = string.Format(_sharedStringProvider.UnmappedConnections_0, i));
        }

        /// <summary>
        /// Title and Subtitle get the same string. Adding the close options to CommandCache is what
        /// drives the transform set up in InitialiseSubscriptions. The work is synchronous, so an
        /// already completed true is returned.
        /// </summary>
        public override Task<bool> PopulateDataAsync(ConnectionsDialogViewModel viewModel)
        {
            viewModel.Title = _sharedStringProvider.RemapConnections;
            viewModel.Subtitle = _sharedStringProvider.RemapConnections;
            viewModel.Description = _sharedStringProvider.RemapConnectionsDescription;

            viewModel.CommandCache.Edit(o =>
            {
                o.AddOrUpdate(GetCloseCommandOptions(viewModel));
            });
            
            return Task.FromResult(true);
        }

        public Task<bool> PopulateDataAsync(ConnectionsDialogViewModel viewModel, IEnumerable<IConnection> connections)
        {
            // Connections are grouped by GroupId. For example, A and B in group g1 plus C with no
            // group give one grouped row for g1 holding A and B, and one separate row for C.
            var connectionGroups = connections.GroupBy(c => c.GroupId);
            foreach (var connectionGroup in connectionGroups)
            {
                if (connectionGroup.Key != null)
                {
                    viewModel.ConnectionsSourceCache.Edit(o =>
                    {
                        // GroupId is nullable here, so Value is read only inside the non-null
                        // branch, and the tracker supplies the grouping for that id.
                        var group = _connectionTracker.GetConnectionGrouping(connectionGroup.Key.Value);
                        o.AddOrUpdate(CreateConnectionViewModel(group, connectionGroup));
                    });
                }
                else
                {
                    viewModel.ConnectionsSourceCache.Edit(o =>
                    {
                        o.AddOrUpdate(connectionGroup.Select(CreateConnectionViewModel));
                    });
                }
            }
            return Task.FromResult(true);
        }

        protected virtual ConnectionViewModel CreateConnectionViewModel(IConnection connection)
        {
            var commandOptions = GetRemapCommandOptions(connection);

            // The subscription is handed to the connection view model factory along with the row.
            // It pushes false into this row's CanExecuteCommand when a remapped message carries
            // this connection's Guid.
            var sub = _messageQueue.MessageStream<OnConnectionsRemappedMessage>().Subscribe(msg =>
            {
                if (msg.ConnectionId == connection.Guid)
                {
                    commandOptions.CanExecuteCommand.OnNext(false);
                }
            });
            
            return _connectionViewModelFactory.Create(connection, commandOptions, new[]{ sub });
        }
        
        protected virtual ConnectionViewModel CreateConnectionViewModel(IMultiSheetGrouping multiSheetGrouping, IEnumerable<IConnection> childConnections)
        {
            var connections = childConnections.ToList();
            // The grouped row's Remap command carries only the first child connection. Its disable
            // check below matches the grouping Id, not any child Guid.
            var commandOptions = GetRemapCommandOptions(connections?.FirstOrDefault());

            var sub = _messageQueue.MessageStream<OnConnectionsRemappedMessage>().Subscribe(msg =>
            {
                if (msg.ConnectionId == multiSheetGrouping.Id)
                {
                    commandOptions.CanExecuteCommand.OnNext(false);
                }
            });
            
            return _connectionViewModelFactory.Create(multiSheetGrouping, connections, commandOptions, new[]{ sub });
        }

        protected virtual ICommandOptions GetCloseCommandOptions(ConnectionsDialogViewModel viewModel)
        {
            return new CommandOptions
            {
                SortOrder = -1,
                IsVisible = new BehaviorSubject<bool>(true),
                CommandText = new BehaviorSubject<string>(_sharedStringProvider.Close),
                CommandAction = () =>
                {
                    // Publishing the hide message with this dialog's Id is caught by the
                    // subscription in InitialiseSubscriptions, which then closes the window.
                    _messageQueue.Publish(new HideRemapConnectionsDialogMessage(viewModel.Id));
                },
                CanExecuteCommand = new BehaviorSubject<bool>(true),
                DialogResponse = () => true
            }; 
        }
        
        protected virtual ICommandOptions GetRemapCommandOptions(IConnection connection)
        {
            return new CommandOptions
            {
                SortOrder = -1,
                IsVisible = new BehaviorSubject<bool>(true),
                CommandText = new BehaviorSubject<string>(_sharedStringProvider.Remap),
                CommandAction = () =>
                {
                    // The request carries the connection itself. The CanExecuteCommand subject
                    // created below is the one the row's subscription sets to false after a remap.
                    _messageQueue.Publish(new RemapConnectionsMessage(connection));
                },
                CanExecuteCommand = new BehaviorSubject<bool>(true),
                DialogResponse = () => true
            }; 
        }
    }
}
