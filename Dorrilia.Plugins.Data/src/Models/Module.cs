using System;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// A module pivots as the line items dimension, so MemberCount is its line item count.
    /// </summary>
    public class Module : IPivotable
    {
        public virtual long ID { get; set; }
        public virtual string Name { get; set; }
        public virtual Guid Version { get; set; }
        public virtual long CellCount { get; set; }
        public virtual string TimeScale { get; set; }
        public virtual string TimeRange { get; set; }
        public virtual int MemberCount { get; set; }
        public virtual DimensionInfo[] Dimensions { get; set; }
        public virtual ModuleView[] Views { get; set; }
    }
}
