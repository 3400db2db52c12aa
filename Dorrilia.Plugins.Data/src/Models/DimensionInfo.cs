using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// A dimension as listed inside a module or line item.
    /// </summary>
    public class DimensionInfo : IPivotable
    {
        public virtual long ID { get; set; }
        public virtual Guid Version { get; set; }
        public virtual string Name { get; set; }
        public virtual int MemberCount { get; set; }
    }
}
