using System.Collections.Generic;

namespace Dorrilia.Office.ClientLibrary.Data
{
    /// <summary>
    /// What a component builder needs: the view's data and the page chosen in each dimension.
    /// </summary>
    public class BuilderConstructRequest
    {
        public BuilderConstructRequest(ViewDataTable viewDataTable, ICollection<SyncDimensionViewModel> selectedDimensions, bool lineItemsOnColumns, bool lineItemsOnRows)
        {
            ViewDataTable = viewDataTable;
            SelectedDimensions = selectedDimensions;
            LineItemsOnColumns = lineItemsOnColumns;
            LineItemsOnRows = lineItemsOnRows;
        }

        public ViewDataTable ViewDataTable { get; }
        public ICollection<SyncDimensionViewModel> SelectedDimensions { get; }
        public bool LineItemsOnColumns { get; }
        public bool LineItemsOnRows { get; }
        public string OriginalTitle { get; set; }
        public bool IsAutoTitle { get; set; }
        public bool IsMultipleChartRefresh { get; set; }
    }

    /// <summary>
    /// A text component's request: the template, and when editing, the shape's text and the wizard's document.
    /// </summary>
    public class BuilderConstructTextRequest : BuilderConstructRequest
    {
        public BuilderConstructTextRequest(ViewDataTable viewDataTable, ICollection<SyncDimensionViewModel> selectedDimensions, string textTemplate,
            Microsoft.Office.Interop.PowerPoint.TextRange textRange, object document)
            : base(viewDataTable, selectedDimensions, false, false)
        {
            TextTemplate = textTemplate;
            TextRange = textRange;
            Document = document;
        }

        public string TextTemplate { get; }
        public Microsoft.Office.Interop.PowerPoint.TextRange TextRange { get; }
        /// <summary>The wizard's FlowDocument (typed object so the builders load where WPF is absent).</summary>
        public object Document { get; }
    }
}
