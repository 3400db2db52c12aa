namespace Dorrilia.Office.ClientLibrary.Enums
{
    /// <summary>
    /// Enum class for ordering sorting options
    /// </summary>
    public enum SortingDirections
    {
        Ascending,
        Descending,
        /// <summary>
        /// None is last, so default(SortingDirections) is Ascending.
        /// </summary>
        None
    }
}
