using System;
using System.Data;
using System.Linq;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders
{
    /// <summary>
    /// Builder class for the Table component type
    /// </summary>
    public class ComponentTableBuilder : ComponentBuilderBase
    {
        /// <summary>
        /// Upper bound for both rows and columns of a table. Larger views are cut off at this size,
        /// not split.
        /// </summary>
        const int TableLimit = 75;

        /// <summary>
        /// Create a new instance, using the slide the shape will be added to
        /// </summary>
        /// <param name="slide">The parent slide of the new shape</param>
        public ComponentTableBuilder(object slide)
        {
            if (slide == null)
            {
                throw new ArgumentNullException(nameof(slide));
            }

            // A non-Slide argument passes the null check but leaves CurrentSlide null.
            CurrentSlide = slide as Microsoft.Office.Interop.PowerPoint.Slide;
        }

        /// <summary>
        /// Create a new instance, using the specific shape to target for refreshing
        /// </summary>
        /// <param name="shape">The target shape for refresh</param>
        /// <param name="slide">An unsupported additional parameter, null is expected</param>
        public ComponentTableBuilder(object shape, object slide)
        {
            if (shape == null)
            {
                throw new ArgumentNullException(nameof(shape));
            }

            // This overload only targets an existing shape, so any non-null second argument is
            // rejected.
            if (slide != null)
            {
                throw new InvalidOperationException("Use the constructor with single parameter");
            }

            CurrentShape = shape as Microsoft.Office.Interop.PowerPoint.Shape;
        }

        /// <summary>
        /// Construct a new table in the PowerPoint presentation, or use existing target shape if refreshing
        /// </summary>
        /// <param name="constructRequest">The data required to create the table</param>
        /// <param name="selectedObject">Object representing the shape selected in PowerPoint. Null if constructing a new shape</param>
        /// <param name="progressDialog">Parent UI element for progress monitoring, may be null</param>
        /// <returns></returns>
        protected override Microsoft.Office.Interop.PowerPoint.Shape ConstructInternal(BuilderConstructRequest constructRequest, DorriliaObject selectedObject, IProgressDialog progressDialog)
        {
            if (constructRequest == null)
            {
                throw new ArgumentNullException(nameof(constructRequest));
            }

            progressDialog?.IncrementProgress();
            
            ViewDataTable vdt = constructRequest.ViewDataTable;

            // Header rows equal the lists on columns, with at least one. Example: 200 data rows
            // and 2 column lists give min(202, 75) = 75 rows.
            int totalRows = Math.Min(
                    vdt.NumberOfDataRows + ((vdt.NumberOfListsOnColumns == 0) ? 1 : vdt.NumberOfListsOnColumns),
                    TableLimit);

            // Same rule for columns. Example: 10 data columns and no row lists give 10 + 1 = 11
            // columns.
            int totalColumns = Math.Min(
                vdt.NumberOfDataColumns + ((vdt.NumberOfListsOnRows == 0) ? 1 : vdt.NumberOfListsOnRows),
                TableLimit);

            Microsoft.Office.Interop.PowerPoint.Shape shape = GetShape(selectedObject, totalRows, totalColumns);
            progressDialog?.IncrementProgress();
            PopulateCellData(selectedObject, totalRows, totalColumns, shape.Table, vdt, progressDialog);

            // New tables get widths and a style. A selected table keeps its look and is resized,
            // which needs CurrentShape set first.
            if (selectedObject == null)
            {
                FormatShapeTable(shape.Table, vdt);
            }
            else
            {
                if (CurrentShape == null)
                {
                    CurrentShape = shape;
                }

                // AddMissing only grows the table, so these calls also remove surplus rows and
                // columns left from a larger earlier view.
                AdjustTableRows(totalRows);
                AdjustTableColumns(totalColumns);
            }

            progressDialog?.IncrementProgress();
            return shape;
        }

        /// <summary>
        /// Refresh existing shape - CurrentShape must be set either through refresh only constructor, or base method SetCurrentShape
        /// </summary>
        /// <param name="constructRequest">The data, formatting to construct the shape with</param>
        public override void Refresh(BuilderConstructRequest constructRequest)
        {
            if (constructRequest == null)
            {
                throw new ArgumentNullException(nameof(constructRequest));
            }

            ViewDataTable vdt = constructRequest.ViewDataTable;
            // Must run before the sizes are read and the cells are written.
            FormatDataView(vdt);

            int totalRows = Math.Min(
                    vdt.NumberOfDataRows + ((vdt.NumberOfListsOnColumns == 0) ? 1 : vdt.NumberOfListsOnColumns),
                    TableLimit);

            int totalColumns = Math.Min(
                vdt.NumberOfDataColumns + ((vdt.NumberOfListsOnRows == 0) ? 1 : vdt.NumberOfListsOnRows),
                TableLimit);

            AdjustTableRows(totalRows);
            AdjustTableColumns(totalColumns);
            RefreshTableData(vdt, totalRows, totalColumns);
        }

        /// <summary>
        /// Write the underlying data to the cells of the current shape table
        /// </summary>
        /// <param name="vdt">The associated viewdatatable data</param>
        /// <param name="totalRows">Total rows to write</param>
        /// <param name="totalColumns">Total columns to write</param>
        private void RefreshTableData(ViewDataTable vdt, int totalRows, int totalColumns)
        {
            for (int row = 0; row < totalRows; row++)
            {
                for (int col = 0; col < totalColumns; col++)
                {
                    // Reads through the DefaultView, so its sort and row filter apply. Cell indices are 1-based.
                    CurrentShape.Table.Cell(row + 1, col + 1).Shape.TextFrame.TextRange.Text = vdt.DataTable.DefaultView[row][col].ToString();
                }
            }
        }

        /// <summary>
        /// Add or remove rows of the shape table to match the expected size
        /// </summary>
        /// <param name="totalRows">The total rows the shape should have</param>
        private void AdjustTableRows(int totalRows)
        {
            // Adding with -1 appends at the end.
            while (CurrentShape.Table.Rows.Count < totalRows)
            {
                CurrentShape.Table.Rows.Add(-1);
            }

            // Always deletes the last row, since its 1-based index equals the count.
            while (CurrentShape.Table.Rows.Count > totalRows)
            {
                CurrentShape.Table.Rows[CurrentShape.Table.Rows.Count].Delete();
            }
        }
        
        /// <summary>
        /// Add or remove columns of the shape table to match the expected size
        /// </summary>
        /// <param name="totalColumns">The total columns the shape should have</param>
        private void AdjustTableColumns(int totalColumns)
        {
            while (CurrentShape.Table.Columns.Count < totalColumns)
            {
                CurrentShape.Table.Columns.Add(-1);
            }

            // Trims from the last column, as the row loop does.
            while (CurrentShape.Table.Columns.Count > totalColumns)
            {
                CurrentShape.Table.Columns[CurrentShape.Table.Columns.Count].Delete();
            }
        }

        /// <summary>
        /// Select the existing shape, or create a new one if operating on a new table
        /// </summary>
        /// <param name="selectedObject">Object representing the shape selected in PowerPoint. Null if constructing a new shape</param>
        /// <param name="totalRows">Total rows the shape should have</param>
        /// <param name="totalColumns">Total columns the shape should have</param>
        /// <returns></returns>
        private Microsoft.Office.Interop.PowerPoint.Shape GetShape(DorriliaObject selectedObject, int totalRows, int totalColumns)
        {
            // A selected shape is reused as it is. Only a new table is created at the requested
            // size.
            return
                (selectedObject != null)
                ? selectedObject.Shape as Microsoft.Office.Interop.PowerPoint.Shape
                : CurrentSlide.Shapes.AddTable(totalRows, totalColumns, -1, -1, -1, -1);
        }

        /// <summary>
        /// Format new tables
        /// </summary>
        /// <param name="shapeTable">The created shape table to format</param>
        /// <param name="vdt">The dataview associated with the shape</param>
        private void FormatShapeTable(Microsoft.Office.Interop.PowerPoint.Table shapeTable, ViewDataTable vdt)
        {
            // Widths are in points. The first column is wider only when there are row lists.
            shapeTable.Columns[1].Width = (vdt.NumberOfListsOnRows == 0) ? 57 : 120;

            for (int i = 2; i <= shapeTable.Columns.Count; i++)
            {
                shapeTable.Columns[i].Width = 57f;
            }

            // Applies the table style with this id.
            shapeTable.ApplyStyle("{B301B821-A1FF-4177-AEE7-76D212191A09}", true);
        }

        /// <summary>
        /// Add either the missing rows or columns to the shape table
        /// </summary>
        /// <param name="expected">The expected total</param>
        /// <param name="actual">Existing total</param>
        /// <param name="shapeTable">Target shape table</param>
        /// <param name="isColumn">True if missing columns, false if missing rows</param>
        private void AddMissing(int expected, int actual, Microsoft.Office.Interop.PowerPoint.Table shapeTable, bool isColumn)
        {
            // Only grows the table and never removes anything. It does nothing when expected <=
            // actual.
            if (expected > actual)
            {
                int missing = expected - actual;
                for (int i = 0; i < missing; i++)
                {
                    if (isColumn)
                    {
                        shapeTable.Columns.Add(-1);
                    }
                    else
                    {
                        shapeTable.Rows.Add(-1);
                    }
                }
            }
        }

        /// <summary>
        /// Write and format cell data in the shape table
        /// </summary>
        /// <param name="selectedObject">Object representing the shape selected in PowerPoint. Null if constructing a new shape</param>
        /// <param name="totalRows">Total rows the shape table should have</param>
        /// <param name="totalColumns">Total columns the shape table should have</param>
        /// <param name="shapeTable">Target shape table</param>
        /// <param name="vdt">The associated viewdatatable data</param>
        /// <param name="progressDialog">Parent UI element for progress reporting</param>
        private void PopulateCellData(DorriliaObject selectedObject, int totalRows, int totalColumns, Microsoft.Office.Interop.PowerPoint.Table shapeTable, ViewDataTable vdt, IProgressDialog progressDialog)
        {
            int actualColumns = vdt.DataTable.Columns.Count;

            FormatDataView(vdt);

            // Using standard dataview (dataview suitable table is not available as a .Net DataTable)
            DataView dataView = vdt.DataTable.DefaultView;
            // Format strings aligned to the DataTable layout. Only whether each entry is empty is
            // used.
            string[,] syncedFormatStrings = SyncArrayWithDataTable<string>(vdt.DataTable, vdt.ViewFormatStrings, actualColumns);

            progressDialog?.IncrementProgress();
            double? currentValue = progressDialog?.CurrentValue;
            double? increment = progressDialog?.IncrementAmmount;
            // The rows share what is left under the cap after one step. Example: cap 100, current
            // 40, increment 10 leaves 50, and 25 rows give 2 per row.
            double? remainingProgress = progressDialog?.Cap - increment - currentValue;
            double? interval = remainingProgress / totalRows;
            progressDialog?.SetIncrementAmount(interval.Value);

            // Grows the table first, so every cell index in the loop below exists.
            AddMissing(totalRows, shapeTable.Rows.Count, shapeTable, false);
            AddMissing(totalColumns, shapeTable.Columns.Count, shapeTable, true);

            Microsoft.Office.Interop.PowerPoint.ColorFormat backgroundColor = null;

            // Loop through the rows
            for (int row = 0; row < totalRows; row++)
            {
                // Loop through the columns, write the underlying data to the cell
                for (int col = 0; col < totalColumns; col++)
                {
                    Microsoft.Office.Interop.PowerPoint.Cell cell = shapeTable.Cell(row + 1, col + 1);
                    Microsoft.Office.Interop.PowerPoint.TextFrame cellTextFrame = cell.Shape.TextFrame;


                    // Set our default backgroundColor 
                    if (row == 0 && col == 0)
                    {
                        // Captured once from the top-left cell before any writes. It is reused for
                        // all header cells.
                        backgroundColor = cell.Shape.Fill.BackColor;
                    }

                    // Reads through the DefaultView, so its sort and row filter apply.
                    cellTextFrame.TextRange.Text = dataView[row][col].ToString();

                    // If user is building a new PowerPoint, apply formatting
                    if (selectedObject == null)
                    {
                        // Hidden headers are subtracted, so only visible header bands are styled
                        // as headers.
                        CellFormatTypes cft = GetCellFormatType(col, row, vdt.NumberOfListsOnColumns - vdt.NumberOfHiddenColumnHeaders, vdt.NumberOfListsOnRows - vdt.NumberOfHiddenRowHeaders);
                        if (cft == CellFormatTypes.ColumnHeader || cft == CellFormatTypes.RowHeader)
                        {
                            cell.Shape.Fill.BackColor = backgroundColor;
                        }
                        
                        FormattingHelper.FormatCells(cellTextFrame, cft, !String.IsNullOrEmpty(syncedFormatStrings[row, col]));
                    }
                }
                
                progressDialog?.IncrementProgress();
            }

            // Restores the increment the dialog had before the per-row stepping.
            progressDialog?.SetIncrementAmount(increment.Value);
        }

        /// <summary>
        /// Determine a cell's format type using the dimensions of a data cell and the totals of both headers
        /// </summary>
        /// <param name="col">Full column index within total column count</param>
        /// <param name="row">Full row index within total row count</param>
        /// <param name="numberOfListsOnColumns">Total columns list headers</param>
        /// <param name="numberOfListsOnRows">Total row list headers</param>
        /// <returns>The format type enum type determined or the given cell</returns>
        private CellFormatTypes GetCellFormatType(int col, int row, int numberOfListsOnColumns, int numberOfListsOnRows)
        {
            // The column header test runs first, so a cell in both header bands is a ColumnHeader.
            if (row < numberOfListsOnColumns)
            {
                return CellFormatTypes.ColumnHeader;
            }

            if (col < numberOfListsOnRows)
            {
                return CellFormatTypes.RowHeader;
            }

            return CellFormatTypes.Data;
        }

    }
}
