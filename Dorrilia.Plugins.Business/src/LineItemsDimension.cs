using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business
{
    /// <summary>Dimension.Type values of the module's dimensions (as the server sends them).</summary>
    public static class DimensionType
    {
        public const string List = "LIST", Time = "TIME", Tag = "TAG", Bool = "BOOL";
    }

    /// <summary>A line item as a member of the module's own "line items" dimension.</summary>
    public class LineItemsDimension : LineItem
    {
        public LineItemsDimension(LineItem lineItem)
        {
            ID = lineItem.ID;
            Name = lineItem.Name;
            Label = lineItem.Label;
            ParentID = lineItem.ParentID;
            Depth = lineItem.Depth;
            IsSelected = lineItem.IsSelected;
            CellCount = lineItem.CellCount;
            DimensionInfos = lineItem.DimensionInfos;
            Format = lineItem.Format;
            Style = lineItem.Style;
        }
    }
}
