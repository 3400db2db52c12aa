/*
 * Lets a module supply deferred registrations, each applied to a dependency-injection proxy.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IDependencyInjectionModule
    {
        IEnumerable<Action<IDependencyInjectionProxy>> GetRegistrations();
    }
}
