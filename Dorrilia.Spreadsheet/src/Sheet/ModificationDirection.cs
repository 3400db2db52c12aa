using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Spreadsheet.Sheet
{
    /// <summary>
    /// The direction in which a modification operation is performed.
    /// </summary>
    public enum ModificationDirection
    {
        /// <summary>
        /// Shifts existing cells sideways, within the shape's rows only.
        /// </summary>
        Horizontal = 1,
        /// <summary>
        /// Shifts existing cells up or down, within the shape's columns only.
        /// </summary>
        Vertical = 2,
        EntireRows = 3,
        EntireColumns = 4
    }
}
