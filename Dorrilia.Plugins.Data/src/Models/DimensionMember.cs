namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// A member of a dimension. It carries no data type of its own; equality and order are by ID,
    /// as for the other metadata.
    /// </summary>
    public class DimensionMember : DimensionMetaData
    {
        public virtual int Ordinal { get; set; }
        public virtual bool IsAggregate { get; set; }
        public virtual bool IsLeaf { get; set; }
    }
}
