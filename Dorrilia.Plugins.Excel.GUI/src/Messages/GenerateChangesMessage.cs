/*
 * Asks for changes to be generated for the listed connection ids; the sequence is stored
 * unevaluated.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class GenerateChangesMessage
    {
        public GenerateChangesMessage(IEnumerable<Guid> connectionIds)
        {
            ConnectionIds = connectionIds;
        }

        public IEnumerable<Guid> ConnectionIds { get; }
    }
}
