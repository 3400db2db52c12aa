/*
 * Describes a view's layout: ID, name, version and an axes definition with a page axis plus row
 * and column axes. Each page holds one dimension, its members and a selected member. Each axis
 * carries its own version.
 */
namespace Dorrilia.Plugins.Data.Models
{
    public class ViewDefinition{
        public virtual long ID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Version { get; set; }
        public virtual AxesDefinition Definition { get; set; }

        public class AxesDefinition
        {
            public virtual PageAxis PageAxis { get; set; }

            public virtual Axis RowAxis { get; set; }

            public virtual Axis ColumnAxis { get; set; }
        }

        public class PageAxis
        {
            public virtual string Version { get; set; }

            public virtual Page[] Pages { get; set; }
        }

        public class Page
        {
            public virtual long DimensionID { get; set; }

            public virtual long[] DimensionMemberIDs { get; set; }

            public virtual long SelectedDimensionMemberID { get; set; }
        }

        public class Axis
        {
            /// <summary>
            /// Each entry of DimensionMembersIDs is one row (or column) of the axis: a tuple of one
            /// member ID per dimension, in DimensionIDs order.
            /// </summary>
            public virtual long [] DimensionIDs { get; set; }

            /// <summary>
            /// For example, DimensionIDs {5, 8} with an entry {21, 34} is the row pairing member 21
            /// of dimension 5 with member 34 of dimension 8.
            /// </summary>
            public virtual long[][] DimensionMembersIDs { get; set; }

            public virtual string Version { get; set; }

            public virtual bool IsFiltered { get; set; }
        }
    }
}
