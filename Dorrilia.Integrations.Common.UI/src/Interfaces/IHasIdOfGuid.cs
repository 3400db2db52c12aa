using System;

namespace Dorrilia.Integrations.Common.Interfaces
{
    /// <summary>
    /// An object identified by a Guid.
    /// </summary>
    public interface IHasIdOfGuid : IHasId<Guid>
    {
    }
}
