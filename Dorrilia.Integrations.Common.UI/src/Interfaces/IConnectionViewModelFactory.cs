/*
 * Creates and controls ConnectionViewModel instances, adding two Create overloads: one for a
 * single connection, and one for a multi-sheet grouping together with its child connections. Both
 * take command options and an optional list of disposables that defaults to null.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Connection.Interfaces;
using DynamicData;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IConnectionViewModelFactory : IViewModelFactory<ConnectionViewModel>,
        IViewModelController<ConnectionViewModel>
    {
        ConnectionViewModel Create(
            IConnection connection,
            ICommandOptions commandOptions,
            IEnumerable<IDisposable> subscriptions = null
        );

        ConnectionViewModel Create(
            IMultiSheetGrouping connection,
            IEnumerable<IConnection> childConnections,
            ICommandOptions commandOptions,
            IEnumerable<IDisposable> subscriptions = null
        );
    }
}
