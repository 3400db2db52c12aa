/*
 * Builds ConnectionViewModels either for a single connection or for a grouping that holds child
 * connections. Each is built by passing a configuring delegate to the inherited Create.
 * InitialiseSubscriptions keeps the bound ChildConnections and Messages collections in step with
 * their source caches on the injected scheduler, and derives HasChildren from the child count.
 * PopulateDataAsync then overlays colour and name from connection metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Connection.Interfaces;
using DynamicData;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Factories
{
    public class ConnectionViewModelFactory : ViewModelFactoryBase<ConnectionViewModel>, IConnectionViewModelFactory
    {
        private readonly IConnectionMetadataProvider _connectionMetadataProvider;
        private readonly ISharedStringProvider _stringProvider;
        private readonly ICommandViewModelFactory _commandViewModelFactory;
        private readonly IScheduler _scheduler;

        public ConnectionViewModelFactory(IConnectionMetadataProvider connectionMetadataProvider, ISharedStringProvider stringProvider, ICommandViewModelFactory commandViewModelFactory, IScheduler scheduler)
        {
            _connectionMetadataProvider = connectionMetadataProvider;
            _stringProvider = stringProvider;
            _commandViewModelFactory = commandViewModelFactory;
            _scheduler = scheduler;
        }

        /// <summary>
        /// The DynamicData pipelines do nothing until subscribed, so the empty Subscribe bodies are
        /// what keep the Bind calls pushing cache changes into the bound collections.
        /// </summary>
        protected override IEnumerable<IDisposable> InitialiseSubscriptions(ConnectionViewModel viewModel)
        {
            yield return viewModel.ChildConnectionsSourceCache
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.ChildConnections)
                .Subscribe(_ =>
                {
                });

            // Re-evaluates whenever the bound child list changes size, so HasChildren flips when
            // the first child arrives or the last one leaves.
            yield return viewModel
                .WhenAnyValue(o => o.ChildConnections.Count)
                .ObserveOn(_scheduler)
                .Subscribe(i =>
                {
                    viewModel.HasChildren = i > 0;
                });

            yield return viewModel.MessagesSourceCache
                .Connect()
                .ObserveOn(_scheduler)
                .Bind(viewModel.Messages)
                .Subscribe(_ =>
                {
                });

            yield return Disposable.Empty;
        }

        public override Task<bool> PopulateDataAsync(ConnectionViewModel viewModel)
        {
            // The first child's colour is only a fallback, because the view model's own metadata
            // is applied afterwards and wins.
            ConnectionViewModel firstChildConnection = viewModel.ChildConnectionsSourceCache.Items.FirstOrDefault();

            if (firstChildConnection != null 
                && _connectionMetadataProvider.TryGetMetadata(firstChildConnection.Id, out IConnectionMetadata connectionMetadata))
            {
                viewModel.Color = connectionMetadata.Color;
            }

            // For example, a child with red metadata and a grouping with blue metadata ends blue;
            // with no grouping metadata it stays red and keeps the name set in Create.
            if (_connectionMetadataProvider.TryGetMetadata(viewModel.ConnectionId, out connectionMetadata))
            {
                viewModel.Color = connectionMetadata.Color;
                viewModel.Name = connectionMetadata.Name;
            }

            // Lookups are synchronous, so the task is already completed and always reports true.
            return Task.FromResult(true);
        }

        public ConnectionViewModel Create(IConnection connection, ICommandOptions commandOptions, IEnumerable<IDisposable> subscriptions = null)
        {
            return Create(vm =>
            {
                vm.ConnectionId = connection.Guid;
                vm.Name = connection.Name;
                vm.LastRefreshed = connection.LastRefreshed;
                vm.LastRefreshedText = _stringProvider.LastRefreshed;
                vm.LastRefreshedDateTimeFormat = _stringProvider.DateFormat;
                // Without options the view model still gets an empty CommandViewModel, so Command
                // is never left null.
                vm.Command = commandOptions != null ? _commandViewModelFactory.Create(commandOptions) : new CommandViewModel();

                if (subscriptions != null)
                {
                    vm.RegisterDisposables(subscriptions);
                }
            });
        }

        public ConnectionViewModel Create(IMultiSheetGrouping connection, IEnumerable<IConnection> childConnections, ICommandOptions commandOptions, IEnumerable<IDisposable> subscriptions = null)
        {
            // Materialised once so a null sequence becomes an empty list and the children are
            // enumerated only once, though they are read several times below.
            List<IConnection> childConnectionsList = childConnections?.ToList() ?? new List<IConnection>();

            return Create(vm =>
            {
                vm.ConnectionId = connection.Id;
                // A grouping takes its display name from its first child, or an empty string when
                // it has none.
                vm.Name = childConnectionsList.FirstOrDefault()?.Name ?? string.Empty;
                // For example, children refreshed at 09:00 and 11:30 give the grouping 11:30.
                vm.LastRefreshed = childConnectionsList.Max(c => c.LastRefreshed);
                vm.LastRefreshedText = _stringProvider.LastRefreshed;
                vm.LastRefreshedDateTimeFormat = _stringProvider.DateFormat;
                vm.Command = commandOptions != null ? _commandViewModelFactory.Create(commandOptions) : new CommandViewModel();

                if (subscriptions != null)
                {
                    vm.RegisterDisposables(subscriptions);
                }

                foreach (IConnection childConnection in childConnectionsList)
                {
                    // Each child is built through the single-connection overload with no command
                    // and no extra subscriptions. The child reaches the bound ChildConnections
                    // through the subscription set up in InitialiseSubscriptions.
                    vm.ChildConnectionsSourceCache.AddOrUpdate(
                        Create(childConnection, null));
                }
            });
        }
    }
}
