/*
 * Marks a type that exposes a Guid through one property.
 */
#region Using Directives

using System;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IHasGuid
    {
        Guid Guid { get; }
    }
}
