using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Range;
using System.Threading.Tasks;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// An interface for all named-range operations.
    /// </summary>
    public interface INamedRangeRepository
    {
        /// <summary>
        /// Creates a new named range if it doesn't exist, else update the range with new coordinates.
        /// </summary>
        /// <param name="range">The range to create or update a named range with.</param>
        Task<bool> CreateUpdate(INamedRange range);

        /// <summary>
        /// Reads a global named range.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        Task<(bool success, ImmutableRectangle shape)> Read(string name);

        /// <summary>
        /// Reads a sheet specific named range.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="worksheetName">The name of the sheet in which the range is considered.</param>
        Task<(bool success, ImmutableRectangle shape)> Read(string name, string worksheetName);

        /// <summary>
        /// Deletes a sheet specific named range.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="worksheetName">The name of the sheet in which the range is considered.</param>
        Task<bool> Delete(string name, string worksheetName);

        /// <summary>
        /// Deletes a named range.
        /// </summary>
        /// <param name="range">The range to delete a named range for.</param>
        Task<bool> Delete(INamedRange range);
    }
}
