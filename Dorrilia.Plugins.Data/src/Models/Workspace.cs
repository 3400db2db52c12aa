/*
 * Holds a workspace's Guid ID, name and version together with its customer and data center.
 */
using System;

namespace Dorrilia.Plugins.Data.Models
{
    public class Workspace
    {
        public virtual Guid ID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Version { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual DataCenter DataCenter { get; set; }
    }
}
