using System;
using System.Collections.Generic;

namespace Quatavio.Service.Client.BModel
{
    /// <summary>
    /// A dimension of a module; Size is its member count and Type is e.g. "LINEITEM" or "TIME".
    /// </summary>
    public class Dimension
    {
        public Dimension()
        {
        }

        public Dimension(long id, string name)
        {
            Id = id;
            Name = name;
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public int Size { get; set; }

        public List<Level> Levels { get; set; }

        public Guid Version { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
