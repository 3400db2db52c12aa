using Dorrilia.Spreadsheet.Range;

namespace Dorrilia.Spreadsheet.Sheet
{
    /// <summary>
    /// Internal sheet interface that exposes attach range to an instance.
    /// </summary>
    internal interface IAutoAttachSheet : ISheet
    {
        /// <summary>
        /// Registers the given range as a tracked range.
        /// </summary>
        /// <param name="range">The range to register for change tracking.</param>
        void RegisterRange(ICellRange range);
    }
}
