using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Task = System.Threading.Tasks.Task;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Helper class to manage creating ranges from connection details
    /// </summary>
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Clears any existing table data (existing ranges) on the sheet
        /// </summary>
        /// <param name="sheet">The sheet containing the table</param>
        /// <param name="connection">The connection containing the import details</param>
        /// <param name="rangeRepo">Range repository implementation</param>
        /// <param name="cellRepo">Cell repository implementation</param>
        private static async Task ClearExistingSheetData(ISheet sheet, DorriliaConnection connection, INamedRangeRepository rangeRepo, ICellRepository cellRepo)
        {
            var rectangle = await GetExistingSheetDataRectangle(sheet, connection, rangeRepo);

            // If we have existing data, remove it
            if (rectangle.HasValue)
            {
                await cellRepo.Clear(sheet, rectangle.Value);
            }
        }

        private static async Task<ImmutableRectangle?> GetExistingSheetDataRectangle(ISheet sheet, DorriliaConnection connection, INamedRangeRepository rangeRepo)
        {
            // Try to retrieve the existing row & col ranges for the table
            // to enable removal of old ranges on the sheet
            var rowRangeResults = await rangeRepo.Read(connection.GetRowRangeName(), sheet.FullName);
            var (success, colRange) = await rangeRepo.Read(connection.GetColumnRangeName(), sheet.FullName);

            // Both ranges must read back; if either is missing no rectangle is returned and
            // nothing is cleared, so a half-present earlier import leaves its cells in place.
            if (!rowRangeResults.success || !success)
            {
                // If we fail to retrieve existing ranges, then we assume we have to write it out directly
                return null;
            }
            // Find the top left and bottom right cells to define a rectangle around the entire export
            var rowRange = rowRangeResults.shape;

            // The combined rectangle starts at the row headers' left edge and the column headers'
            // top edge, and spans both header widths and heights, so it covers the corner, both
            // header blocks and the data body between them. For example, row headers at X=2,
            // Width=3 and column headers at Y=5, Height=2, Width=10 give a 13 by 2+rowRange.Height
            // block from (2,5).
            return new ImmutableRectangle(rowRange.X, colRange.Y, rowRange.Width + colRange.Width, colRange.Height + rowRange.Height);
        }

        /// <summary>
        /// Converts the dimension metadata from the connection to a NamedMutableShapeRange
        /// </summary>
        /// <param name="name">Name of the range</param>
        /// <param name="sheet">The sheet</param>
        /// <param name="values">Value to be written</param>
        /// <param name="isCartesian">If this is a cartesian response (to determine the dummy range size)</param>
        /// <param name="dummyRangeStart">The start index for the dummy range - will increment this value for the next written dummy range</param>
        /// <param name="borderLineStyle">Border line style</param>
        /// <param name="applyStyling">true to apply default header styling</param>
        /// <returns>The populated range</returns>
        private static NamedMutableShapeRange CreateRangeFromConnection(
            string name,
            ISheet sheet,
            IEnumerable<IEnumerable<IDimensionMetaData>> values,
            ImmutableVector rangeOffset,
            IteratorOrientation orientation,
            bool isCartesian,
            ref int dummyRangeStart,
            BorderLineStyle borderLineStyle = BorderLineStyle.ThinLine,
            bool applyStyling = true)
        {
            var valueArray = values.ToArray();
            // Must run before PopulateRange so that missing headers are still written as a
            // placeholder row or column the later filling steps can anchor on.
            valueArray = CreateDummyRange(valueArray, isCartesian, ref dummyRangeStart);

            var namedRange = new NamedMutableShapeRange(name, sheet, rangeOffset);

            namedRange.PopulateRange(valueArray, orientation, isCartesian);
            // Styling follows population because it applies to the cells just written.
            if (applyStyling) { namedRange.ApplyHeaderStyling(orientation, borderLineStyle); }

            return namedRange;
        }

        /// <summary>
        /// Creates a dummy row or column (depending on the target orientation) to provide a single base value
        /// for subsequent filling methods
        /// </summary>
        /// <param name="valueArray">Current value array</param>
        /// <param name="isCartesian">If this is a cartesian response</param>
        /// <param name="dummyRangeStart">The start index for the dummy range - will increment this value for the next written dummy range</param>
        /// <returns>Original or updated range</returns>
        public static IEnumerable<IDimensionMetaData>[] CreateDummyRange(IEnumerable<IDimensionMetaData>[] valueArray, bool isCartesian, ref int dummyRangeStart)
        {
            // The input is returned unchanged only when there is at least one entry and every
            // entry is non-empty; a single empty entry replaces the whole array with placeholders,
            // discarding the other entries.
            if (valueArray.Any() && valueArray.All(v => v.Any()))
            {
                return valueArray;
            }
            // Stays at 1 when the array is empty and the response is not cartesian.
            var dummyRangeSize = 1;
            if (isCartesian)
            {
                // number of dims = value array length
                dummyRangeSize = Math.Max(valueArray.Length, 1);
            }
            else if(valueArray.Any())
            {
                // For a non-cartesian response the placeholder count follows the longest entry (at least one), so
                // the placeholder block is as long as the widest real header would have been.
                dummyRangeSize = Math.Max(valueArray.Max(v => v.Count()), 1);
            }
            // Create a dummy row or column filled with null metadata for each
            // of the entries in the value array

            var nullArray =
                Enumerable.Range(dummyRangeStart, dummyRangeSize)
                .Select(i => new List<DimensionMember> { new DimensionMember { ID = -i } })
                .ToArray();

            valueArray = nullArray;

            // Advancing the shared counter is what keeps the next placeholder block's IDs
            // distinct; callers must pass the same variable by ref across calls.
            dummyRangeStart += dummyRangeSize;

            return valueArray;
        }

        /// <summary>
        /// Represents removed metadata
        /// </summary>
        private class RemovedMetaData : IDimensionMetaData
        {
            public RemovedMetaData(long id)
            {
                ID = id;
            }

            public long ID { get; set; }

            public DataType? DataType => null;

            public NumberType? NumberType => null;

            public TextType? TextType => null;

            public TimespanType? TimespanType => null;
            public long? DimensionAid => null;

            public string Name
            {
                get { return "__Removed__"; }
                set { throw new NotImplementedException(); }
            }

            public string Label
            {
                get { return "__Removed__"; }
                set { throw new NotImplementedException(); }
            }

            public bool IsSelected
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public long? ParentID
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public int Depth
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public int CompareTo(IDimensionDataType other)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Equality is by ID alone, so a removed placeholder equals any metadata carrying the
            /// same ID.
            /// </summary>
            public bool Equals(IDimensionDataType other) => ID.Equals(other.ID);

            #region Not Implemented

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion
        }

        /// <summary>
        /// Represents expected metadata
        /// </summary>
        private class ExpectedMetaData : IDimensionMetaData
        {
            /// <summary>
            /// All formats default to null so the ID-only constructor yields metadata with no
            /// number, text or timespan format.
            /// </summary>
            private (DataType? DataType,
                NumberType? NumberType,
                TextType? TextType,
                TimespanType? TimespanType,
                long? ID) _dataTypes = (DataType: null,
                NumberType:null,
                TextType: null,
                TimespanType:null,
                ID:null);

            public ExpectedMetaData(long id)
            {
                ID = id;
            }

            public ExpectedMetaData((long Id, int? textFormatIndex, long? lineItemAid) tuple)
            {
                ID = tuple.Id;
                // Formats come from the line item format index and line item ID; DimensionAid
                // exposes the ID element of the converted tuple.
                _dataTypes = (Persistence.LineItemFormatConverter.GetLineItemFormats(tuple.textFormatIndex, tuple.lineItemAid));
            }

            public DataType? DataType => _dataTypes.DataType;

            public NumberType? NumberType => _dataTypes.NumberType;

            public TextType? TextType => _dataTypes.TextType;

            public TimespanType? TimespanType => _dataTypes.TimespanType;
            public long? DimensionAid => _dataTypes.ID;

            public long ID { get; set; }

            public string Name
            {
                get { return "__Expected__"; }
                set { throw new NotImplementedException(); }
            }

            public string Label
            {
                get { return "__Expected__"; }
                set { throw new NotImplementedException(); }
            }

            public bool IsSelected
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public long? ParentID
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public int Depth
            {
                get => throw new NotImplementedException();
                set { throw new NotImplementedException(); }
            }

            public int CompareTo(IDimensionDataType other)
            {
                throw new NotImplementedException();
            }

            public bool Equals(IDimensionDataType other) => ID.Equals(other.ID);

            #region Not Implemented

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion
        }
    }
}
