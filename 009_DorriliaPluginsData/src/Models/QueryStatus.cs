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
        public virtual string[]Messages{ get; set; }
    }
}
