/*
 * A grouping with a Guid id and a read-only IsSync flag.
 */
#region Using Directives

using System;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IMultiSheetGrouping
    {
        Guid Id { get; }

        bool IsSync { get; }
    }
}
