/*
 * Holds the page, row and column item lists for the select step, plus a drag flag. All are fixed
 * at construction, and the lists are kept as the same references that were passed in.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Models;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select {
    public class SelectViewModel {
        public List<ItemModel> Pages { get; }
        public List<ItemModel> Rows { get; }
        public List<ItemModel> Columns { get; }
        public bool IsDragged { get; }

        public SelectViewModel(List<ItemModel> pages, List<ItemModel> rows, List<ItemModel> columns, bool isDragged) {
            Pages = pages;
            Rows = rows;
            Columns = columns;
            IsDragged = isDragged;
        }
    }
}
