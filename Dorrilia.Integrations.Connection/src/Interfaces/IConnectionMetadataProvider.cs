/*
 * Looks up metadata by connection Guid; when the call returns true, the out value is non-null.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectionMetadataProvider
    {
        bool TryGetMetadata(Guid connectionId, [NotNullWhen(true)] out IConnectionMetadata? metaData);
    }
}
