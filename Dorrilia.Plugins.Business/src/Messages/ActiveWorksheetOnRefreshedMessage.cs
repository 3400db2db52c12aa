/*
 * Immutable message reporting a worksheet refresh: an identifying Guid, the connection used, a
 * success flag with optional free text, and the values the refresh produced.
 */
using System;
using System.Collections.Generic;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;

namespace Dorrilia.Plugins.Business.Messages
{
    /// <summary>
    /// A message that is sent when the MFD Worksheet report is refreshed
    /// </summary>
    public struct ActiveWorksheetOnRefreshedMessage
    {
        public ActiveWorksheetOnRefreshedMessage(Guid guid, DorriliaConnection dorriliaConnection, IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector position, byte dataType, object newValue)> newValues,
            string additionalInfo,
            bool refreshSuccess)
        {
            Guid = guid;
            DorriliaConnection = dorriliaConnection;
            NewValues = newValues;
            RefreshSuccess = refreshSuccess;
            AdditionalInformation = additionalInfo;
        }

        public Guid Guid { get; }
        public DorriliaConnection DorriliaConnection { get; }
        /// <summary>
        /// Each entry maps a hash of a cell's dimension member IDs to its sheet position, data type
        /// byte and value, the same key and tuple shape that RangeValuesReader produces.
        /// </summary>
        public IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector position, byte dataType, object newValue)> NewValues { get; }
        public string AdditionalInformation { get; }
        public bool RefreshSuccess { get; }
    }
}
