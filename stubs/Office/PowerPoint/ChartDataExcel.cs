// Stand-in for the Excel interop members a PowerPoint chart's data sheet is driven through
// (Application.Visible, Worksheet.ListObjects, ListObject.Range/Resize, Range.AddressLocal, _Worksheet), added to the in-memory Excel.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public interface _Worksheet
    {
        RangeIndexer Range { get; }
    }

    public partial interface Worksheet : _Worksheet
    {
        ListObjects ListObjects { get; }
    }

    public partial interface Application
    {
        bool Visible { get; set; }
    }

    public partial class ApplicationClass
    {
        public bool Visible { get; set; } = true;
    }

    public partial interface Range
    {
        /// <summary>The address, e.g. "$A$1:$C$4" (the arguments are accepted and not used).</summary>
        RangeAddress AddressLocal { get; }
        string this[object RowAbsolute, object ColumnAbsolute, object ReferenceStyle, object External, object RelativeTo] { get; }
    }

    public class RangeAddress
    {
        private readonly RangeClass _range;
        internal RangeAddress(RangeClass range) { _range = range; }
        /// <summary>
        /// Excel, unlike this stub, gives A1 when RowAbsolute and ColumnAbsolute are false, and an
        /// R1C1-style address for xlR1C1.
        /// </summary>
        public string this[object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null, object External = null, object RelativeTo = null] => _range.A1Address;
    }

    public partial class RangeClass
    {
        internal string A1Address
        {
            get
            {
                string Cell(int row, int column)
                {
                    var letters = "";
                    for (var c = column; c > 0; c = (c - 1) / 26) letters = (char)('A' + (c - 1) % 26) + letters;
                    return $"${letters}${row}";
                }
                var first = Cell(RowFirst, ColumnFirst);
                return RowFirst == RowLast && ColumnFirst == ColumnLast ? first : $"{first}:{Cell(RowLast, ColumnLast)}";
            }
        }
        public RangeAddress AddressLocal => new RangeAddress(this);
        public string this[object RowAbsolute, object ColumnAbsolute, object ReferenceStyle, object External, object RelativeTo] => A1Address;
    }

    public partial class WorksheetClass
    {
        private ListObjects _listObjects;
        public ListObjects ListObjects => _listObjects ?? (_listObjects = new ListObjects());
    }

    public class ListObjects
    {
        private readonly List<ListObject> _items = new List<ListObject>();
        public int Count => _items.Count;
        /// <summary>
        /// Only a number works here: a table name, which Excel also accepts, fails in
        /// Convert.ToInt32.
        /// </summary>
        public ListObject this[object Index] => _items[Convert.ToInt32(Index) - 1];
        /// <summary>
        /// There is no overlap check here, while Excel refuses a table that overlaps another.
        /// </summary>
        public ListObject Add(Range Source)
        {
            var listObject = new ListObject();
            listObject.Resize(Source);
            _items.Add(listObject);
            return listObject;
        }
    }

    /// <summary>A table on a sheet: Resize moves it onto another range.</summary>
    public class ListObject
    {
        public Range Range { get; private set; }
        public void Resize(Range Range) => this.Range = Range;
        internal ListObject() { }
    }
}
