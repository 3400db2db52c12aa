using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;

namespace Dorrilia.Plugins.Data.Models
{
    public class LineItemFormat
    {
        public virtual DataType DataType { get; set; }
        public virtual int? MinimumSignificantFigures { get; set; }
        public virtual int? DecimalPlaces { get; set; }
        public virtual DecimalMarker? DecimalMarker { get; set; }
        public virtual ThousandsMarker? ThousandsMarker { get; set; }
        public virtual NegativeMarker? NegativeMarker { get; set; }
        public virtual NumberType? NumberType { get; set; }
        public virtual DisplayType? NumberDisplayType { get; set; }
        public virtual ZeroDisplay? ZeroDisplay { get; set; }
        public virtual Comparison? NumberComparison { get; set; }
        public virtual CurrencyCode? CurrencyCode { get; set; }
        public virtual TextType? TextType { get; set; }
        public virtual TimespanType? TimespanType { get; set; }
        public virtual string CustomUnits { get; set; }
        /// <summary>List line items: include all items even with selective access (Dorrilia.Plugins.Business/Dorrilia.Plugins.Excel.GUI pass it to the member request).</summary>
        public virtual bool? ShowAll { get; set; }
        /// <summary>
        /// The dimension a Dimension-typed line item takes its values from.
        /// </summary>
        public virtual long? DimensionAid { get; set; }
    }
}
