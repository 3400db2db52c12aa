/*
 * Request to create a view that carries the environment settings to use and an id. When the caller
 * passes no id, a new random one is generated.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using System;

namespace Dorrilia.Integrations.Authentication.UI.Messages
{
    public class TryUniversalLoginMessage : ICreateViewMessage
    {
        public Guid Id { get; }
        public IEnvironmentSettings EnvironmentSettings { get; }

        public TryUniversalLoginMessage(Guid? id, IEnvironmentSettings environmentSettings)
        {
            EnvironmentSettings = environmentSettings;
            Id = id ?? Guid.NewGuid();
        }
    }
}
