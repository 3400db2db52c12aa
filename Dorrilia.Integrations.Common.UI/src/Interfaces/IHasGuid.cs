/*
 * Exposes a read-only Guid that identifies the implementing object.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IHasGuid
    {
        Guid Guid { get; }
    }
}
