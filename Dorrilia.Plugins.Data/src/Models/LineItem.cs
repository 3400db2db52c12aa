using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// A line item is a member of the module's line items dimension; its data type comes from its
    /// format. Equality and order are by ID.
    /// </summary>
    public class LineItem : DimensionMetaData
    {
        public virtual long CellCount { get; set; }
        public virtual DimensionInfo[] DimensionInfos { get; set; }
        public virtual LineItemFormat Format { get; set; }
        public virtual Style? Style { get; set; }

        public override DataType? DataType => Format?.DataType;
        public override NumberType? NumberType => Format?.NumberType;
        public override TextType? TextType => Format?.TextType;
        public override TimespanType? TimespanType => Format?.TimespanType;
        public override long? DimensionAid => Format?.DimensionAid;
    }
}
