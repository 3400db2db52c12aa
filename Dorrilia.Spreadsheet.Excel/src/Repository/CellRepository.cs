/*
 * Moves cell data between spreadsheet ranges and an Excel connection. The two populate methods
 * fetch formulas, values and, if needed, formats for a rectangle as 2D arrays. Each entry becomes
 * a cell through an injected factory, or a NullCell when the factory declines. Write sorts a
 * range's cells into formula, value, format and style groups, packs each group into rectangular
 * blocks, and sends the four groups to the connection at the same time. The populate and write
 * methods refuse to run while the sheet has pending modifications, and the discard and re-apply
 * methods replay recorded old or new values block by block.
 */
namespace Dorrilia.Spreadsheet.Excel.Repository
{
    using Dorrilia.CoreLib;
    using Dorrilia.CoreLib.Collections.Generic2d;
    using Dorrilia.CoreLib.Linq2d;
    using Dorrilia.CoreLib.Maths2d;
    using Dorrilia.Spreadsheet.Cell;
    using Dorrilia.Spreadsheet.Excel.Connection;
    using Dorrilia.Spreadsheet.Interfaces;
    using Dorrilia.Spreadsheet.Linq;
    using Dorrilia.Spreadsheet.Range;
    using Dorrilia.Spreadsheet.Repository;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using static Dorrilia.Spreadsheet.Linq.Extensions;
    using NullCell = Dorrilia.Spreadsheet.Cell.NullCell;

    /// <summary>
    /// Used to package up all calls needed to integrate with Excel.
    /// </summary>
    public class CellRepository : ICellRepository
    {
        private readonly IExcelConnection Connection;
        /// <summary>
        /// Called as a Try-style factory with the cell type, sheet, raw value, formula and a
        /// nullable flag; a false result makes the caller substitute a NullCell.
        /// </summary>
        private readonly Try<Type, Dorrilia.Spreadsheet.Sheet.ISheet, object, string, bool?, ICell> CellFactory;
        /// <summary>
        /// Same shape as CellFactory with one extra string, which PopulateIndexedRange fills with
        /// the cell's format.
        /// </summary>
        private readonly Try<Type, Dorrilia.Spreadsheet.Sheet.ISheet, object, string, string, bool?, ICell> ExcelCellFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CellRepository" /> object.
        /// </summary>
        /// <param name="connection">The <see cref="IExcelConnection" /> object for Excel IO communication.</param>
        /// <param name="cellFactory">The function used to create an <see cref="ICell" />.</param>
        /// <param name="excelCellFactory">The function for creating an Excel-specific <see cref="ICell" />.</param>
        public CellRepository(IExcelConnection connection, Try<Type, Dorrilia.Spreadsheet.Sheet.ISheet, object, string, bool?, ICell> cellFactory, Try<Type, Dorrilia.Spreadsheet.Sheet.ISheet, object, string, string, bool?, ICell> excelCellFactory)
        {
            // All three dependencies are required, so a null argument throws before any field is
            // set.
            this.Connection = connection ?? throw new ArgumentNullException(nameof(connection));
            this.CellFactory = cellFactory ?? throw new ArgumentNullException(nameof(cellFactory));
            this.ExcelCellFactory = excelCellFactory ?? throw new ArgumentNullException(nameof(excelCellFactory));
        }

        /// <inheritdoc cref="ICellRepository" />
        public async Task PopulateIndexedRange<TCell>(Dorrilia.Spreadsheet.Range.IIndexedRange range) where TCell : class, ICell
        {
            if (range == null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            // Cells are only loaded into a sheet with no pending modifications; otherwise
            // InvalidOperationException is thrown.
            if (range.Sheet.HasModifications)
            {
                throw new InvalidOperationException("Please update the sheet before writing cells into it.");
            }

            object[,] values = null;
            string[,] formulas = null;

            // Formulas and values are read over the same shape, and the loop below reads both
            // arrays at the same row and column indices.
            formulas = await this.Connection.GetCellFormulas(
                range.Sheet.ID,
                range.Shape);

            values = await this.Connection.GetCellValues(
                range.Sheet.ID,
                range.Shape);

            string[,] formats = null;
            // Formats are fetched only when TCell implements IFormattedCell; otherwise formats
            // stays null and every cell gets a null format.
            if (typeof(IFormattedCell).IsAssignableFrom(typeof(TCell)))
            {
                formats = await this.Connection.GetCellFormats(
                    range.Sheet.ID,
                    range.Shape);
            }

            // Rows run in parallel, so range.SetCell is called from several threads at once; row
            // and column counts come from the values array.
            Parallel.For(0, values.GetRowCount(), (row) =>
            {
                for (int column = 0; column < values.GetColumnCount(); column++)
                {
                    object value = values?[row, column];
                    string formula = formulas?[row, column];
                    string format = formats?[row, column];

                    // The raw value goes through TryNulify before the factory sees it, and the
                    // nullable flag is always passed as null.
                    if (!this.ExcelCellFactory(typeof(TCell), range.Sheet, this.Connection.TryNulify(value), formula, format, null, out var cell))
                    {
                        cell = new NullCell(range.Sheet);
                    }

                    // Array indices are relative to the range, so the offset is added. For
                    // example, offset (3,2) with row 1 and column 0 gives sheet position (3,3),
                    // with X as column.
                    var position = new ImmutableVector(column, row) + range.Offset;
                    range.SetCell(new PositionedCell(cell, position));
                }
            });
        }

        /// <inheritdoc cref="ICellRepository" />
        public async Task PopulateMutableShapeRange<TCell>(Dorrilia.Spreadsheet.Range.IMutableShapeRange range, ImmutableVector size) where TCell : class, ICell
        {
            if (range == null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            // Both dimensions must be at least 1.
            if (size.X < 1 || size.Y < 1)
            {
                throw new ArgumentOutOfRangeException("size must be >= (1,1)");
            }

            if (range.Sheet.HasModifications)
            {
                throw new InvalidOperationException("Please update the sheet before writing cells into it.");
            }

            // The rectangle to read starts at the range's offset and spans the requested size.
            var rect = new ImmutableRectangle(range.Offset, size);
            object[,] values = null;
            // The formula check comes first, so a TCell implementing both IFormulaCell and
            // IValueCell is loaded from formulas; the string array fits the object array through
            // array covariance.
            if (typeof(IFormulaCell).IsAssignableFrom(typeof(TCell)))
            {
                values = await this.Connection.GetCellFormulas(
                    range.Sheet.ID,
                    rect);
            }
            else if (typeof(IValueCell).IsAssignableFrom(typeof(TCell)))
            {
                values = await this.Connection.GetCellValues(
                    range.Sheet.ID,
                    rect
                );
            }

            // This query is lazy, so the factory runs only as the foreach below enumerates each
            // row; formula and flag are passed as null.
            var collections = values.GetRowEnumerable().Select(cellData =>
            {
                return cellData.Select(value =>
                {
                    if (!this.CellFactory(typeof(TCell), range.Sheet, value, null, null, out var cell))
                    {
                        cell = new NullCell(range.Sheet);
                    }

                    return cell;
                });
            });

            // Rows are appended top to bottom with AddLastRow, so the range grows to the
            // rectangle's height.
            foreach (var collection in collections)
            {
                range.AddLastRow(collection);
            }
        }

        /// <inheritdoc cref="ICellRepository" />
        public async Task<bool> Write(ICellRange range, bool applyDorriliaStyling = true, bool applyDorriliaFormatting = true, bool preserveFormulas = true)
        {
            if (range == null)
            {
                throw new ArgumentNullException(nameof(range));
            }

            if (range.Sheet.HasModifications)
            {
                throw new InvalidOperationException("Please update the sheet before writing cells into it.");
            }

            // An empty array is safe here because it is indexed only when preserveFormulas is
            // true, thanks to the short-circuit on the value check below.
            var hasFormulas = new bool[0, 0];
            if (preserveFormulas)
            {
                // One flag per cell of the range's shape, showing whether Excel currently holds a
                // formula there.
                hasFormulas = await this.Connection.GetCellHasFormulas(
                    range.Sheet.ID,
                    range.Shape);
            }

            if (applyDorriliaFormatting)
            {
                // The whole shape is cleared with an empty format first, so cells without a new
                // format lose any old one.
                await this.Connection.SetCellFormats(
                    range.Sheet.ID,
                    range.Shape,
                    ""); // Clear formatting first
            }

            var formulaCells = new List<PositionedCell>();
            var valueCells = new List<PositionedCell>();
            var formattedCells = new List<PositionedCell>();
            var styledCells = new List<PositionedCell>();
            // Cells are visited row by row, left to right, then down.
            foreach (var cell in ((IEnumerable2d<PositionedCell>)range).GetEnumerable(IteratorOrientation.Right2Down))
            {
                // A formula wins over a value, so a cell with both is written only as a formula.
                if (cell.HasFormula)
                {
                    formulaCells.Add(cell);
                }
                else if (cell.HasValue)
                {
                    // Converts the absolute position to range-relative indices. For example,
                    // position (5,4) with offset (3,2) reads hasFormulas[2,2], and a value there
                    // is skipped when Excel already has a formula.
                    if (!preserveFormulas || !hasFormulas[cell.Position.Y - range.Offset.Y, cell.Position.X - range.Offset.X])
                    {
                        valueCells.Add(cell);
                    }
                }

                // Format and style are collected independently of the formula and value branch.
                if (cell.HasFormat && applyDorriliaFormatting)
                {
                    formattedCells.Add(cell);
                }

                if (cell.HasStyle && applyDorriliaStyling)
                {
                    styledCells.Add(cell);
                }
            }

            // Four pipelines run concurrently: each builds blocks on the thread pool and then
            // awaits connection writes. Unwrap makes WhenAll wait for those inner writes, not just
            // for the continuation to start.
            await Task.WhenAll(
                Task.Run(() =>
                {
                    // Cells sharing the same formula are grouped, each group is split into
                    // rectangular blocks, and all (shape, formula) pairs go to the connection in
                    // one call.
                    return formulaCells.GroupBy(x => x.Formula).SelectMany(group =>
                        group.ToArray2dViews().Select(block =>
                        {
                            return (block.Shape, group.Key.ToString());
                        })
                    ).ToArray();
                }).ContinueWith(async antecedant =>
                {
                    await this.Connection.SetCellFormulas(range.Sheet.ID, antecedant.Result);
                }).Unwrap(),
                Task.Run(() =>
                {
                    // Values are packed into blocks of offset plus 2D array, and the loop below
                    // writes them one block after another.
                    return valueCells.ToArray2dViews(x => x.Value).Select(x => (x.Offset, x.ToArray())).ToArray();
                }).ContinueWith(async antecedant =>
                {
                    foreach (var item in antecedant.Result)
                    {
                        await this.Connection.SetCellValues(range.Sheet.ID, item.Item1, item.Item2);
                    }
                }).Unwrap(),
                Task.Run(() => styledCells.GroupBy(x => x.Style).Select(group => (group.Key, group.ToArray2dViews().Select(x => x.Shape))).ToArray()).ContinueWith(async antecedant =>
                {
                    // One call per style, with all block shapes holding that style.
                    foreach (var item in antecedant.Result)
                    {
                        await this.Connection.SetCellStyles(range.Sheet.ID, item.Item2, item.Item1);
                    }

                }).Unwrap(),
                Task.Run(() =>
                {
                    // Built like the formula blocks, but the loop below writes each (shape,
                    // format) pair in its own call.
                    return formattedCells.GroupBy(x => x.Format).SelectMany(group =>
                        group.ToArray2dViews().Select(block =>
                        {
                            return (block.Shape, group.Key.ToString());
                        })
                    ).ToArray();
                })
                    .ContinueWith(async antecedant =>
                    {
                        foreach (var item in antecedant.Result)
                        {
                            await this.Connection.SetCellFormats(range.Sheet.ID, item.Item1, item.Item2);
                        }
                    }).Unwrap()
            );
            // Completes with true once all four pipelines finish; an exception from any of them
            // surfaces through the WhenAll await.
            return true;
        }

        /// <inheritdoc cref="ICellRepository" />
        public Task<ImmutableVector> GetActiveCellPosition()
        {
            // Passes straight through to the connection.
            return this.Connection.GetActiveCellPosition();
        }

        /// <inheritdoc cref="ICellRepository" />
        public async Task<bool> SetActiveCellPositionAsync(Dorrilia.Spreadsheet.Sheet.ISheet sheet, int x, int y)
        {
            return await this.Connection.SetActiveCellPositionAsync(sheet, x, y);
        }

        /// <inheritdoc cref="ICellRepository" />
        public Task<bool> Clear(Dorrilia.Spreadsheet.Sheet.ISheet sheet, ImmutableRectangle rectangle)
        {
            if (sheet == null)
            {
                // Only the sheet is checked; the rectangle goes to the connection unchanged.
                throw new ArgumentNullException(nameof(sheet));
            }

            return this.Connection.ClearCells(sheet.ID, rectangle);
        }

        /// <inheritdoc cref="ICellRepository" />
        public async Task<bool> DiscardChangesAsync(Dorrilia.Spreadsheet.Sheet.ISheet sheet, IEnumerable<ICellValueChange> cellValueChanges)
        {
            bool success = true;
            // Changes are sorted by row and column, then packed into contiguous blocks of their
            // old values, with one write per block.
            var viewsFromCellValueChanges = cellValueChanges.OrderByRowsAndColumns().ToArray2dViews(c => c.OldValue);
            foreach (var arrayView in viewsFromCellValueChanges)
            {
                var result = await this.Connection.SetCellValues(sheet.ID, arrayView.Offset, arrayView.ToArray());
                // Any failed block makes the overall result false, but later blocks are still
                // written.
                success &= result;
            }

            return success;
        }


        /// <inheritdoc cref="ICellRepository" />
        public async Task<bool> ReApplyChangesAsync(Dorrilia.Spreadsheet.Sheet.ISheet sheet, IEnumerable<ICellValueChange> cellValueChanges)
        {
            var result = true;
            // Materialises the sequence once, because it is filtered twice below.
            var cellValueChangesArray = cellValueChanges as ICellValueChange[] ?? cellValueChanges.ToArray();
            // Changes are split by whether their new formula text is empty: those with a formula
            // are written as formulas, the rest as values.
            var formulaCells = cellValueChangesArray.Where(c => !string.IsNullOrEmpty(c.NewFormula.ToString())).OrderByRowsAndColumns().ToArray2dViews(c => c.NewFormula);
            var valueCells = cellValueChangesArray.Where(c => string.IsNullOrEmpty(c.NewFormula.ToString())).OrderByRowsAndColumns().ToArray2dViews(c => c.NewValue);

            foreach (var arrayView in valueCells)
            {
                // result holds the outcome of the most recent write, and value blocks are written
                // before formula blocks.
                result = await this.Connection.SetCellValues(sheet.ID, arrayView.Offset, arrayView.ToArray());
            }

            foreach (var arrayView in formulaCells)
            {
                // This overload takes the sheet and 1-based coordinates, so X and Y are each
                // incremented, with width and height passed alongside.
                result = await this.Connection.SetCellFormulas(sheet, arrayView.X+1, arrayView.Y+1, arrayView.Width, arrayView.Height, arrayView.ToArray());
            }

            return result;
        }
    }
}
