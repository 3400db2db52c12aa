/*
 * Immutable pair of a group Guid and its sync flag, both set only through the constructor.
 */
using System;

using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Connection.Models
{
    internal class MultiSheetGrouping : IMultiSheetGrouping
    {
        public MultiSheetGrouping(Guid id, bool isSync)
        {
            Id = id;
            IsSync = isSync;
        }

        public Guid Id { get; }
        public bool IsSync { get; }
    }
}
