using System;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Connection.Classes
{
    public class CurrentConnectionVersionProvider : ICurrentConnectionVersionProvider
    {
        /// <summary>
        /// Stored data whose major version differs from this one goes through the upgrader.
        /// </summary>
        public Version CurrentVersion { get; } = new Version(1, 0, 0, 0);
    }
}
