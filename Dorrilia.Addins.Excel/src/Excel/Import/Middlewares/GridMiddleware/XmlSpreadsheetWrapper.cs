/*
 * Reads a range's cells in Excel's XML Spreadsheet format into a DataSet and rebuilds a grid of
 * cell formulas from it. The range constructor copies to the clipboard and parses the clipboard
 * XML, while the stream constructor parses the XML directly. Formulas sizes the grid from the
 * expanded counts in the first Table row and places each Cell by its row and column index.
 */
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Microsoft.Office.Interop.Excel;

#pragma warning disable MethodSupportsCancellation

namespace Dorrilia.Addins.Excel.Import.Middlewares.GridMiddleware
{
    public class XmlSpreadsheetWrapper
    {
        private readonly DataSet _dataSet = new DataSet();

        public XmlSpreadsheetWrapper(Range range)
        {
            // Clipboard access runs on a dedicated STA thread, as WPF's Clipboard requires, and
            // Join blocks the caller until the copy and parse finish. The copy replaces the
            // clipboard contents.
            var thread = new Thread(() =>
            {
                range.Copy(System.Type.Missing);
                _dataSet.ReadXml((Stream)Clipboard.GetData("XML Spreadsheet"));
            })
            { IsBackground = true };

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public XmlSpreadsheetWrapper(StreamReader stream)
        {
            _dataSet.ReadXml(stream);
        }

        public object[,] Formulas
        {
            get
            {
                var rows = int.Parse((string)_dataSet.Tables["Table"].Rows[0]["ExpandedRowCount"]);
                var columns = int.Parse((string)_dataSet.Tables["Table"].Rows[0]["ExpandedColumnCount"]);

                object[,] formulas = RangeHelper.GetNzbArray(new object[rows, columns]);

                int nbRows = _dataSet.Tables["Row"].Rows.Count;
                int nbCells = _dataSet.Tables["Cell"].Rows.Count;

                var rowsIndexById = new System.Collections.Generic.Dictionary<int, int>();

                for (int i = 0; i < nbRows; i++)
                {
                    DataRow row = _dataSet.Tables["Row"].Rows[i];
                    // Rows with no Index attribute follow the previous one, so they take the row
                    // after it; Index is 1-based, hence the minus one.
                    int indexRow = _dataSet.Tables["Row"].Columns.Contains("Index")
                        && !System.Convert.IsDBNull(row["Index"]) ? int.Parse((string)row["Index"]) - 1 : (i == 0 ? 0 : rowsIndexById[i - 1] + 1);

                    // Maps each Row position to a 0-based sheet row, and cells find their row
                    // through their Row_Id. For example, Rows with Index 1, none and 5 give 0, 1
                    // and 4.
                    rowsIndexById.Add(i, indexRow);
                }

                int index = 0;
                int actualRow = 0;
                bool isFormulaAvailable = _dataSet.Tables["Cell"].Columns.Contains("Formula");

                for (int cellIndex = 0; cellIndex < nbCells; cellIndex++)
                {
                    DataRow cell = _dataSet.Tables["Cell"].Rows[cellIndex];

                    int row = rowsIndexById[(int)cell["Row_Id"]];

                    // Moving to a later row restarts the column at 0, and a cell without Index
                    // takes the column after the previous cell. For example, cells with Index
                    // none, none and 4 land in columns 0, 1 and 3.
                    if (row > actualRow)
                    {
                        index = 0;
                    }

                    actualRow = row;

                    index = _dataSet.Tables["Cell"].Columns.Contains("Index")
                        && !System.Convert.IsDBNull(cell["Index"]) ? int.Parse((string)cell["Index"]) - 1 : index;

                    formulas[actualRow + 1, index + 1] = isFormulaAvailable
                        && !System.Convert.IsDBNull(cell["Formula"]) ? cell["Formula"] : null;
                    index += 1;
                }

                return formulas;
            }
        }
    }
}
