/*
 * Checks arguments and forwards named-range create, read and delete requests to the Excel
 * connection, returning its results unchanged.
 */
using System;
using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;

namespace Dorrilia.Spreadsheet.Excel.Repository
{
    public class NamedRangeRepository : INamedRangeRepository
    {
        private IExcelConnection connection;

        public NamedRangeRepository(IExcelConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));
            this.connection = connection;
        }

        public async Task<bool> CreateUpdate(INamedRange range)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));
            // The sheet must have no pending modifications. SheetRepository.Update applies and
            // clears them, so calling it first means the range is written against the sheet's
            // current layout.
            if (range.Sheet.HasModifications)
                throw new InvalidOperationException("Please update the sheet before writing this range into it.");

            // The range is created on the sheet identified by its ID, with the range's shape as
            // its area.
            return await connection.CreateNamedRange(range.Name, range.Sheet.ID, range.Shape);
        }

        [Obsolete("Use overloaded method and specify full worksheet name")]
        public async Task<(bool, Dorrilia.CoreLib.Maths2d.ImmutableRectangle)> Read(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            return await connection.TryGetRangeByName(name);
        }

        public async Task<(bool, Dorrilia.CoreLib.Maths2d.ImmutableRectangle)> Read(string name, string worksheetName)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (worksheetName == null)
                throw new ArgumentNullException(nameof(worksheetName));

            return await connection.TryGetRangeByName(name, worksheetName);
        }

        public async Task<bool> Delete(string name, string worksheetName)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (worksheetName == null)
                throw new ArgumentNullException(nameof(worksheetName));

            return await connection.DeleteNamedRange(name, worksheetName);
        }

        public async Task<bool> Delete(INamedRange range)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));

            // Uses the sheet's FullName as the worksheet name, the same form the two-argument
            // Delete takes.
            return await connection.DeleteNamedRange(range.Name, range.Sheet.FullName);
        }
    }
}
