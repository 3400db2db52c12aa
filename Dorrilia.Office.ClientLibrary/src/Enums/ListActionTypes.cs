namespace Dorrilia.Office.ClientLibrary.Enums
{
    /// <summary>
    /// Enum class representing list actions such as Adding or Deleting elements in a list
    /// </summary>
    public enum ListActionTypes
    {
        /// <summary>
        /// None is the default when selection is validated.
        /// </summary>
        None,
        ItemAdded,
        ItemDeleted
    }
}
