/*
 * Holds a group connection's id, name and sync flag as settable properties; the parameterless
 * constructor leaves them at defaults (Guid.Empty, null, false).
 */
using System;

namespace Dorrilia.Plugins.Business.Connections
{
    public class DorriliaGroupConnection : IDorriliaGroupConnection
    {
        public DorriliaGroupConnection()
        {

        }

        public DorriliaGroupConnection(Guid id, string name, bool isSync)
        {
            Id = id;
            Name = name;
            IsSync = isSync;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsSync { get; set; }
    }
}
