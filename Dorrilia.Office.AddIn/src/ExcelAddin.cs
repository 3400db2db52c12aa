/*
 * Holds static state shared across the Excel add-in, namely the Excel application object, the task
 * pane collection, the Ninject kernel and action flags. It also has helpers that turn an Excel
 * cell into zero-based coordinates.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Office.BusinessLibrary.Utility;
using Microsoft.Office.Tools;
using Excel = Microsoft.Office.Interop.Excel;

namespace Dorrilia.Office.AddIn
{
    public class ExcelAddin
    {
        /// <summary>
        /// Will toggle the visibility of the RibbonUi Tab "Advanced" to display
        /// functionality which may be deemed unstable.
        /// </summary>
        public static bool betaFlag { get; set; }

        public static bool IsPerformingAction { get; set; }

        public static Excel.Application ExcelApp;
        private static readonly Dictionary<string, bool> CellTrackingStates = new Dictionary<string, bool>();
        public static CustomTaskPaneCollection CustomTaskPanes;

        static public XYCoordinates GetActiveCellCoords()
        {
            // ExcelApp must be assigned before this is called.
            return GetCellCoords(ExcelApp.ActiveCell);
        }

        static public XYCoordinates GetCellCoords(Excel.Range cell)
        {
            var column = cell.Column;
            var row = cell.Row;
            // Excel rows and columns start at 1, so subtracting one gives zero-based values: cell
            // B3 (column 2, row 3) becomes (1, 2).
            return new XYCoordinates(column - 1, row - 1);
        }

        public static Ninject.IKernel NinjectKernel { get; set; }
    }
}
