/*
 * Plain data holder for a line item. JSON maps "dimensions" to DimensionIds and "format" to
 * LineItemFormat, whose GetDerivedFormat turns it into a typed format. ParentID is nullable.
 */
using System.Collections.Generic;
using Quatavio.Service.Client.BModel.DerivedFormats;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.BModel
{
    public class LineItem
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public int CellCount { get; set; }

        [JsonProperty("dimensions")]
        public List<long> DimensionIds { get; set; }

        [JsonProperty("format")]
        public LineItemFormat LineItemFormat { get; set; }

        public string Style { get; set; }

        public string Dimension { get; set; }

        public long? ParentID { get; set; }

        public string Label { get; set; }
    }
}
