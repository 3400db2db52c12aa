namespace Dorrilia.Office.ClientLibrary.Enums
{
    /// <summary>
    /// Enum mapping enum values to shape table cell formats
    /// </summary>
    public enum CellFormatTypes
    {
        /// <summary>
        /// GetCellFormatType chooses a value per cell from the header counts.
        /// </summary>
        Data,
        RowHeader,
        ColumnHeader
    }
}
