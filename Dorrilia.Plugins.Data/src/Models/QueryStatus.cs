namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Progress and outcome reported for a query.
    /// </summary>
    public class QueryStatus
    {
        public virtual QueryCode QueryCode{ get; set; }
        /// <summary>
        /// Compare with CellTotalCount to track how many cells have data so far.
        /// </summary>
        public virtual long CellDataCount{ get; set; }
        public virtual long CellTotalCount{ get; set; }
        /// <summary>
        /// Cells a write-back rejected; their errors are read page by page.
        /// </summary>
        public virtual long CellErrorCount{ get; set; }
        public virtual string[]Messages{ get; set; }
    }
}
