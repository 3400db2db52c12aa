namespace Dorrilia.Office.BusinessLibrary.Data.Models
{
    /// <summary>
    /// represents an item within a list
    /// </summary>
    public class ModelDimensionListItem
    {
        /// <summary>
        /// Gets or sets the key of a list item on a dimension
        /// </summary>
        public long Key { get; set; }

        /// <summary>
        /// Gets or sets the value of a list item on a dimension
        /// </summary>
        public string Value { get; set; }
    }
}
