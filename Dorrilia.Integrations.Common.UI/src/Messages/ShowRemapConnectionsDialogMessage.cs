/*
 * Message requesting the remap connections view, carrying the connections it should list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public class ShowRemapConnectionsDialogMessage : ICreateViewMessage
    {
        /// <summary>
        /// Each instance gets a fresh Guid. Connections keeps the sequence passed in, so a lazy
        /// sequence is enumerated by whoever reads it.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        public ShowRemapConnectionsDialogMessage(IEnumerable<IConnection> connections)
        {
            Connections = connections;
        }

        public IEnumerable<IConnection> Connections { get; }
    }
}
