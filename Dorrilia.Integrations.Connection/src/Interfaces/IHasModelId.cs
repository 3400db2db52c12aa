/*
 * Adds a model Guid to the workspace Guid it inherits.
 */
#region Using Directives

using System;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IHasModelId : IHasWorkspaceId
    {
        Guid ModelId { get; }
    }
}
