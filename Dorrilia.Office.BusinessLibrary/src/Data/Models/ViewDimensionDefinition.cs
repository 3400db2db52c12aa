namespace Dorrilia.Office.BusinessLibrary.Data.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Describes a view based at the dimension level
    /// </summary>
    public class ViewDimensionDefinition
    {
        /// <summary>
        /// Gets or sets the id of the view in context (may be null)
        /// </summary>
        public string ViewId { get; set; }

        /// <summary>
        /// Gets or sets the model in context (may be null)
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// Gets or sets the dimensions that form the employed as columns
        /// </summary>
        public ICollection<ModelDimensionListItem> ColumnDimensions { get; set; }

        /// <summary>
        /// Gets or sets the collection of dimensions that form the rows
        /// </summary>
        public ICollection<ModelDimensionListItem> RowDimensions { get; set; }

        /// <summary>
        /// Gets or sets the composite view with the additional member listing employed.
        /// <para>This collection should have all the values that are displayed in the view.  The values would be deselected from the current view.</para>
        /// </summary>
        public ICollection<ModelDimension> ViewDimensions { get; set; }

        /// <summary>
        /// Gets or sets the nesting count in the columns
        /// </summary>
        public int ColumnNestingCount { get; set; }

        /// <summary>
        /// Gets or sets the nesting count in the rows
        /// </summary>
        public int RowNestingCount { get; set; }

        /// <summary>
        /// Gets or sets the number of dimensions deployed as row labels
        /// </summary>
        public int RownLabelCount { get; set; }

        /// <summary>
        /// Gets or sets the number of dimensions deployed as a label in the column area
        /// </summary>
        public int ColumnLabelCount { get; set; }

        /// <summary>
        /// Gets or sets the dimension deployed on the values as rows
        /// </summary>
        public bool? AreAllValuesOnRowAggregates { get; set; }

        /// <summary>
        /// Gets or sets the count of row aggregates on the value axis
        /// </summary>
        public int? RowAggregateCount { get; set; }

        /// <summary>
        /// Gets or sets the dimension deployed on the values as columns
        /// </summary>
        public bool? AreAllValuesOnColumnAggregates { get; set; }

        /// <summary>
        /// Gets or sets the count of column aggregates on the value axis
        /// </summary>
        public int? ColumnAggregateCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewDimensionDefinition" /> class.
        /// </summary>
        /// <param name="viewId">Id of the view</param>
        /// <param name="modelId">Id of the model</param>
        public ViewDimensionDefinition(string viewId, string modelId)
        {
            // viewId and modelId are stored as given and may be null.
            this.ViewId = viewId;
            this.ModelId = modelId;
            // The three collections start empty rather than null, so they can be filled or
            // enumerated without null checks. The nullable aggregate settings stay null until they
            // are set, and the counts stay at 0.
            this.ColumnDimensions = new List<ModelDimensionListItem>();
            this.RowDimensions = new List<ModelDimensionListItem>();
            this.ViewDimensions = new List<ModelDimension>();
        }
    }
}
