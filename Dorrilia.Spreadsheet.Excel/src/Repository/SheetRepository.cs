/*
 * Keeps sheet objects in step with the Excel workbook through the connection. Create writes the ID
 * returned by the connection back onto the caller's sheet. Reads wrap each id/name pair in a Sheet
 * tagged with the active workbook's name, and the name and id lookups filter that full list.
 * Update renames the sheet, replays its recorded inserts and deletes, then clears them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Enums;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Extensions;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Repository
{
    public class SheetRepository : ISheetRepository
    {
        private IExcelConnection connection;
        private readonly IWorksheetProxyRepository _worksheetProxyRepository;

        public SheetRepository(IExcelConnection connection, IWorksheetProxyRepository worksheetProxyRepository)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));
            this.connection = connection;
            _worksheetProxyRepository = worksheetProxyRepository;
        }

        public async Task<bool> Create(ISheet sheet)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));

            (bool, long)result = await connection.TryAddSheet(sheet.Name);
            // On failure the sheet's ID is left as it was and false is returned.
            if (!result.Item1)
                return false;

            sheet.ID = result.Item2;
            return true;
        }

        public async Task<bool> Create(ISheet sheet, int index)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));

            (bool, long)result = await connection.TryAddSheet(sheet.Name, index);
            if (!result.Item1)
                return false;

            sheet.ID = result.Item2;
            return true;
        }

        public async Task<IEnumerable<ISheet>> Read(bool filterVeryHiddenSheets)
        {
            // Both connection calls start before the await, so they run concurrently, and Result
            // is read only after WhenAll has finished both.
            Task<string> getNameOfActiveWorkbook = connection.GetNameOfActiveWorkbookAsync();
            Task<IEnumerable<(long, string)>> getSheets = connection.GetSheets(filterVeryHiddenSheets);
            await Task.WhenAll(getNameOfActiveWorkbook, getSheets);
            // The query is deferred, so each enumeration of the returned sequence builds new Sheet
            // objects.
            return (from x in getSheets.Result select new Spreadsheet.Sheet.Sheet(x.Item2, getNameOfActiveWorkbook.Result) {ID=x.Item1});
        }

        public async Task<IEnumerable<ISheet>> Read()
        {
            return await Read(false);
        }

        public Task<ISheet> Read(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            // Reloads all sheets and returns the first whose name matches exactly
            // (case-sensitive), or null. A failed load makes task.Result throw, which faults the
            // returned task.
            return Read().ContinueWith(task => task.Result.FirstOrDefault(x => x.Name == name));
        }

        public Task<ISheet> Read(long id)
        {
            // Does the same reload but matches by ID, and gives null when no sheet has that ID.
            return Read().ContinueWith(task => task.Result.FirstOrDefault(x => x.ID == id));
        }

        public async Task<bool> Update(ISheet sheet)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));

            // Renaming to sheet.Name is attempted every time, whether or not the name changed.
            await _worksheetProxyRepository.TryRenameSheetAsync(sheet.ID, sheet.Name);

            // Modifications are applied one at a time in recorded order, each awaited before the
            // next. A true ModificationType inserts the shape in the given direction and false
            // deletes it.
            foreach(Modification m in sheet.GetModifications())
            {
                if(m.ModificationType)
                    await connection.Insert(sheet.ID, m.Shape, m.Direction);
                else
                    await connection.Delete(sheet.ID, m.Shape, m.Direction);
            }

            // Reached only if every replay completed; an exception above leaves the modifications
            // recorded.
            sheet.ClearModifications();
            return true;
        }

        public Task<string> GetActiveSheetName()
        {
            return connection.GetNameOfActiveSheet();
        }

        public Task<ISheet> GetActiveSheet()
        {
            // Gets the active sheet's name, then looks it up through Read(name), which reloads the
            // whole sheet list. Unwrap flattens the nested task into one Task<ISheet>, which is
            // null if no name matches.
            return GetActiveSheetName().ContinueWith(task => Read(task.Result)).Unwrap();
        }

        public Task<bool> SetActiveSheet(ISheet sheet)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));

            // Activates by FullName, while MoveSheet identifies the sheet by Name and
            // AutoCellWidth by ID.
            return connection.SetActiveSheet(sheet.FullName);
        }

        public async Task<bool> MoveSheet(ISheet sheet, int index)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));

            return await connection.TryMoveSheet(sheet.Name, index);
        }

        public Task<bool> AutoCellWidth(ISheet sheet, int startIndex, int width)
        {
            if (sheet == null)
                throw new ArgumentNullException(nameof(sheet));
            return connection.AutoCellWidth(sheet.ID, startIndex, width);
        }

        /// <summary>
        /// The visibility, tab colour and index members pass the sheet object to the connection as
        /// is, without a null check.
        /// </summary>
        public Task<ExcelVisibility?> GetVisibility(ISheet sheet)
        {
            return connection.GetVisibility(sheet);
        }

        public Task<bool> SetVisibility(ISheet sheet, ExcelVisibility visibility)
        {
            return connection.SetVisibility(sheet, visibility);
        }

        public Task<Color> GetSheetTabColor(ISheet sheet)
        {
            return connection.GetSheetTabColor(sheet);
        }

        public Task<bool> SetSheetTabColor(ISheet sheet, Color color)
        {
            return connection.SetSheetTabColor(sheet, color);
        }

        public Task<int> GetSheetIndex(ISheet sheet)
        {
            return connection.GetSheetIndex(sheet);
        }

        /// <summary>
        /// The lock checks are synchronous and read the connection's current state.
        /// </summary>
        public bool IsActiveSheetLocked()
        {
            return connection.IsActiveSheetLocked;
        }

        public bool IsSheetLocked(ISheet sheet)
        {
            return connection.IsSheetLocked(sheet);
        }

        public bool IsWorkbookLocked()
        {
            return connection.IsWorkbookStructureLocked;
        }
    }
}
