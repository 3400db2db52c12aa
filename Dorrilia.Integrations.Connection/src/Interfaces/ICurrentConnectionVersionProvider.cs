/*
 * Supplies the single Version held as the current connection version.
 */
#region Using Directives

using System;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface ICurrentConnectionVersionProvider
    {
        Version CurrentVersion { get; }
    }
}
