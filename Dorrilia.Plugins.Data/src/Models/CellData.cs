using Dorrilia.CoreLib.Partitioning;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// One cell of a query result; Index is the row-major position in the result grid.
    /// </summary>
    public class CellData : IIndex
    {
        public virtual long Index { get; set; }
        public virtual bool IsWritable { get; set; }
        public virtual object Value { get; set; }
    }
}
