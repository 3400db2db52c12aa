/*
 * Marks types that report a System.Version for themselves.
 */
using System;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IHasVersion
    {
        Version Version { get; }
    }
}
