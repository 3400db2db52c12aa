using System.Collections.Generic;

namespace Dorrilia.Office.ClientLibrary.Data
{
    /// <summary>An item of a dimension (Parent names the dimension) as listed in page filters.</summary>
    public class DimensionId
    {
        public string Id { get; set; }
        public string Parent { get; set; }
        public string Label { get; set; }
    }

    /// <summary>One combination of page items, one per page dimension.</summary>
    public class DimensionPermutation
    {
        public List<DimensionId> Ids { get; set; } = new List<DimensionId>();
        public bool IsChecked { get; set; }
    }
}
