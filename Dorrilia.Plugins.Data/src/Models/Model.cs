/*
 * Holds a model's identifier, name and version string as settable properties.
 */
using System;

namespace Dorrilia.Plugins.Data.Models
{
    public class Model
    {
        public virtual Guid ID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Version { get; set; }
    }
}
