using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class LineItemFormat : Dorrilia.Plugins.Data.Models.LineItemFormat
    {
        /// <inheritdoc />
        [JsonProperty("dataType")]
        public override DataType DataType { get => base.DataType; set => base.DataType = value; }

        /// <inheritdoc />
        [JsonProperty("minimumSignificantDigits")]
        public override int? MinimumSignificantFigures { get => base.MinimumSignificantFigures; set => base.MinimumSignificantFigures = value; }

        /// <inheritdoc />
        [JsonProperty("decimalPlaces")]
        public override int? DecimalPlaces { get => base.DecimalPlaces; set => base.DecimalPlaces = value; }

        /// <inheritdoc />
        [JsonProperty("decimalSeparator")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(DecimalMarker), typeof(EnumProjector<DecimalMarker, Dorrilia.Plugins.Data.Models.Formatting.Number.DecimalMarker>), nameof(EnumProjector<DecimalMarker, Dorrilia.Plugins.Data.Models.Formatting.Number.DecimalMarker>.Project))]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.DecimalMarker? DecimalMarker { get => base.DecimalMarker; set => base.DecimalMarker = value; }

        /// <inheritdoc />
        [JsonProperty("groupingSeparator")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(ThousandsMarker), typeof(EnumProjector<ThousandsMarker, Dorrilia.Plugins.Data.Models.Formatting.Number.ThousandsMarker>), nameof(EnumProjector<ThousandsMarker, Dorrilia.Plugins.Data.Models.Formatting.Number.ThousandsMarker>.Project))]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.ThousandsMarker? ThousandsMarker { get => base.ThousandsMarker; set => base.ThousandsMarker = value; }

        /// <inheritdoc />
        [JsonProperty("negativeNumberNotation")]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.NegativeMarker? NegativeMarker { get => base.NegativeMarker; set => base.NegativeMarker = value; }

        /// <inheritdoc />
        [JsonProperty("unitsType")]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.NumberType? NumberType { get => base.NumberType; set => base.NumberType = value; }

        /// <inheritdoc />
        [JsonProperty("unitsDisplayType")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(DisplayType), typeof(EnumProjector<DisplayType, Dorrilia.Plugins.Data.Models.Formatting.Number.DisplayType>), nameof(EnumProjector<DisplayType, Dorrilia.Plugins.Data.Models.Formatting.Number.DisplayType>.Project))]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.DisplayType? NumberDisplayType { get => base.NumberDisplayType; set => base.NumberDisplayType = value; }

        /// <inheritdoc />
        [JsonProperty("zeroFormat")]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.ZeroDisplay? ZeroDisplay { get => base.ZeroDisplay; set => base.ZeroDisplay = value; }

        /// <inheritdoc />
        [JsonProperty("comparisonIncrease")]
        public override Dorrilia.Plugins.Data.Models.Formatting.Number.Comparison? NumberComparison { get => base.NumberComparison; set => base.NumberComparison = value; }

        /// <inheritdoc />
        [JsonProperty("textType")]
        public override TextType? TextType { get => base.TextType; set => base.TextType = value; }

        /// <inheritdoc />
        [JsonProperty("periodType")]
        public override TimespanType? TimespanType { get => base.TimespanType; set => base.TimespanType = value; }

        /// <inheritdoc />
        [JsonProperty("customUnits")]
        public override string CustomUnits { get => base.CustomUnits; set => base.CustomUnits = value; }
    }
}
