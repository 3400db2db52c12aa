using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{
    /// <summary>
    /// One page (list item) a refresh dimension can be set to.
    /// </summary>
    public class DimensionItemViewModel
    {
        public DimensionItemViewModel(ModelDimensionListItem item)
        {
            Key = item.Key;
            Value = item.Value;
        }

        public long Key { get; }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
