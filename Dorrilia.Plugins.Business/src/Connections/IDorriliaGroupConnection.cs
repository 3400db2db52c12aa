/*
 * Defines a connection group with a settable Guid identity, a name and a sync flag.
 */
using System;

namespace Dorrilia.Plugins.Business.Connections
{
    public interface IDorriliaGroupConnection
    {
        Guid Id { get; set; }
        string Name { get; set; }
        bool IsSync { get; set; }
    }
}
