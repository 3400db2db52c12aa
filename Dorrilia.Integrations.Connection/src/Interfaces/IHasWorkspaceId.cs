/*
 * Marks a type that carries a workspace id as a Guid.
 */
#region Using Directives

using System;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IHasWorkspaceId
    {
        Guid WorkspaceId { get; }
    }
}
