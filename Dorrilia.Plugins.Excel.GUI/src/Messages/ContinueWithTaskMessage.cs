/*
 * Answers a pending task, identified by its Guid through IHasGuid, with whether it should
 * continue; omitting the flag means continue.
 */
using System;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ContinueWithTaskMessage : IHasGuid
    {
        public ContinueWithTaskMessage(Guid guid, bool shouldContinue = true)
        {
            Guid = guid;
            ShouldContinue = shouldContinue;
        }

        public Guid Guid { get; }
        public bool ShouldContinue { get; }
    }
}
