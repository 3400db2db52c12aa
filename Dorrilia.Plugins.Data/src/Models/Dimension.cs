/*
 * A dimension as a pivotable item, with ID, name, version, type and member count; the
 * parameterless constructor leaves all of these at their defaults.
 */
using System;

namespace Dorrilia.Plugins.Data.Models
{
    public class Dimension : IPivotable
    {
        public Dimension() { }

        public Dimension(long id, string name, int memberCount)
        {
            ID = id;
            Name = name;
            MemberCount = memberCount;
        }

        public virtual long ID { get; set; }
        public virtual string Name { get; set; }
        public virtual Guid Version { get; set; }
        public virtual string Type { get; set; }
        public virtual int MemberCount { get; set; }
    }
}
