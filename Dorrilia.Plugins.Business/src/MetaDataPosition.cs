namespace Dorrilia.Plugins.Business {
    /// <summary>
    /// Indicates the axis for <see cref="MetaData"/>.
    /// </summary>
    public enum MetaDataPosition {
        /// <summary>
        /// Values are explicit from zero, so Rows is 1 and Columns is 2.
        /// </summary>
        Pages = 0,
        Rows,
        Columns,
        // Singular names used by the grid shapes and styling.
        Page = Pages,
        Row = Rows,
        Column = Columns
    }
}
