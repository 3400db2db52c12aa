/*
 * Holds one cell error: its mutation error code plus optional text, dimension member IDs, value
 * and data type.
 */
#nullable enable

namespace Dorrilia.Plugins.Data.Models
{
    public class CellError
    {
        public virtual CellMutationErrorCode Code { get; set; }
        public virtual string? ErrorText { get; set; }
        public virtual long[]? DimensionMembers { get; set; }
        public virtual object? Value { get; set; }
        public virtual Formatting.DataType? DataType { get; set; }
    }
}
