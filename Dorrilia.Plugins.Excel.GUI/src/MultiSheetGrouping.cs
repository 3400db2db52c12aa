/*
 * Immutable pair of a grouping id and a sync flag, both set once through the constructor.
 */
using System;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI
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
