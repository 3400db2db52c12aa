/*
 * Carries a write-back failure along with the optional new values being sent. Each value is keyed
 * by SeedFactorHash and holds a vector, an editing data type and a value.
 */
using System;
using System.Collections.Generic;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Plugins.Business.Exceptions;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class SendAndRefreshErrorMessage
    {
        public SendAndRefreshErrorMessage(WriteBackException writeBackException, (Guid connectionId, IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector vector, byte editingDataType, object editingValue)> NewValues)? newValues, Guid? connectionId = null)
        {
            WriteBackException = writeBackException;
            NewValues = newValues;
            // Takes the explicit id, else the id inside newValues, else Guid.Empty. For example,
            // with connectionId null and newValues holding id A, ConnectionId is A.
            ConnectionId = connectionId ?? newValues?.connectionId ?? Guid.Empty;
        }

        public Guid ConnectionId { get; }
        public WriteBackException WriteBackException { get; }

        public (Guid connectionId, IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector vector, byte editingDataType, object editingValue)> NewValues)? NewValues { get; }
    }
}
