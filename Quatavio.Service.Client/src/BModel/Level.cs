/*
 * A named, versioned level with its list of Property definitions, each carrying a Format.
 */
using System.Collections.Generic;

namespace Quatavio.Service.Client.BModel
{
    public class Level
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public long Version { get; set; }

        public List<Property> Properties { get; set; }
    }
}
