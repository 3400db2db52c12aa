/*
 * Models a rectangular block of cells on a sheet. The block sits at a non-negative offset, and
 * whole rows or columns can be added or removed at either end or next to an existing line. A
 * LinkedList2d of ICell holds the cells. Each add or remove changes that grid first and then
 * rebuilds Shape from the grid's Size while keeping the offset. The add methods return
 * ItemIterator handles, each pairing a grid line with its index, and callers pass these back to
 * the before/after and remove methods. Enumeration yields PositionedCell values placed absolutely
 * through the range offset, and equality looks only at sheet ID, offset and size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Sheet;
using LinkedList2d = Dorrilia.CoreLib.Collections.Generic2d.LinkedList2d<Dorrilia.Spreadsheet.Cell.ICell>;

namespace Dorrilia.Spreadsheet.Range
{
    public class MutableShapeRange : IMutableShapeRange, ICellRange, IEnumerable2d<PositionedCell>
    {
        private LinkedList2d cells;

        /// <summary>
        /// Rejects a negative offset on either axis and starts with a zero-size Shape at that
        /// offset. An IAutoAttachSheet is told about the range before Sheet and Shape are assigned.
        /// </summary>
        public MutableShapeRange(ISheet sheet, ImmutableVector offset)
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            if (offset.X < 0 || offset.Y < 0) throw new ArgumentOutOfRangeException("offset must be greater than (0,0)");

            if (sheet is IAutoAttachSheet aSheet)
                aSheet.RegisterRange(this);

            Sheet = sheet;
            Shape = new ImmutableRectangle(offset, ImmutableVector.Zero);
            cells = new LinkedList2d((ICell[,])null);
        }
        
        /// <summary>
        /// Unlike the public constructor, this one takes no offset and never assigns Shape; the
        /// protected setter lets a subclass set it. The later mutators read Shape.Offset, so Shape
        /// must hold a value before they are called.
        /// </summary>
        protected internal MutableShapeRange(ISheet sheet)
        {
            if (sheet == null) throw new ArgumentNullException("sheet");
            
            if (sheet is IAutoAttachSheet aSheet)
                aSheet.RegisterRange(this);
            
            Sheet = sheet;
            cells = new LinkedList2d((ICell[,])null);
        }

        /// <summary>
        /// Builds the grid from a non-empty array at offset zero and does not register with an
        /// IAutoAttachSheet. Size is (columns, rows), so an array of 3 rows by 2 columns gives size
        /// (2,3).
        /// </summary>
        protected internal MutableShapeRange(ISheet sheet, ICell[,] items)
        {
            if (sheet == null) throw new ArgumentNullException(nameof(sheet));
            if (items == null) throw new ArgumentNullException(nameof(items));
            if (items.GetRowCount() == 0 || items.GetColumnCount() == 0)
                throw new ArgumentException("items cannot be an empty array");

            Sheet = sheet;
            Shape = new ImmutableRectangle(ImmutableVector.Zero, new ImmutableVector(items.GetColumnCount(),
                                                                                items.GetRowCount()));
            cells = new LinkedList2d(items);
        }

        #region IMutableShapeRange methods

        public ISheet Sheet { get; }
        public ImmutableRectangle Shape { get; protected set; }

        /// <summary>
        /// Moves the range without touching the cells. Handles read Range.Offset each time they
        /// enumerate, so lines taken before a move report the new absolute positions.
        /// </summary>
        public void Translate(ImmutableVector delta)
        {
            Shape = new ImmutableRectangle(Shape.Offset + delta, Shape.Size);
        }

        public ICellLine AddFirstRow(IEnumerable<ICell> items)
        {
            if (items is null) throw new ArgumentNullException(nameof(items));

            var node = cells.AddFirstRow(items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            // A row added at the top always has index 0.
            return new ItemIterator(this, node, 0);
        }

        public ICellLine AddBeforeRow(ICellLine row, IEnumerable<ICell> items)
        {
            if (row is null) throw new ArgumentNullException(nameof(row));
            if (items is null) throw new ArgumentNullException(nameof(items));
            if (!(row is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Vertical) 
                throw new ArgumentException("incorrect ICellLine orientation");

            // The new row takes the reference row's index because it goes into that slot. For
            // example, inserting before row 2 gives a new row with index 2. If the reference
            // handle is already stale, the new handle gets InvalidIndex, and reading its Index
            // will throw.
            int newLineIndex = test.HasValidIndex ?
                test.Index : 
                ItemIterator.InvalidIndex;

            var index = cells.AddBeforeRow(test.Line, items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            return new ItemIterator(this, index, newLineIndex);
        }
        
        public ICellLine AddAfterRow(ICellLine row, IEnumerable<ICell> items)
        {
            if (row is null) throw new ArgumentNullException(nameof(row));
            if (items is null) throw new ArgumentNullException(nameof(items));
            if (!(row is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Vertical) 
                throw new ArgumentException("incorrect ICellLine orientation");

            // The new row lands just past the reference row, so reference index 2 gives 3. A stale
            // reference again gives InvalidIndex.
            int newLineIndex = test.HasValidIndex ?
                test.Index + 1 : 
                ItemIterator.InvalidIndex;
            
            var index = cells.AddAfterRow(test.Line, items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            return new ItemIterator(this, index, newLineIndex);
        }

        public ICellLine AddLastRow(IEnumerable<ICell> items)
        {
            if (items is null) throw new ArgumentNullException(nameof(items));
            var node = cells.AddLastRow(items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            // Shape is rebuilt first, so Height already counts the new row. For example, a 3-row
            // range becomes 4 rows and the new row gets index 3.
            return new ItemIterator(this, node, Shape.Height - 1);
        }

        public ICellLine AddFirstColumn(IEnumerable<ICell> items)
        {
            if (items is null) throw new ArgumentNullException(nameof(items));

            var node = cells.AddFirstColumn(items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            // A column added on the left always has index 0.
            return new ItemIterator(this, node, 0);
        }

        public ICellLine AddBeforeColumn(ICellLine column, IEnumerable<ICell> items)
        {
            if (column is null) throw new ArgumentNullException(nameof(column));
            if (items is null) throw new ArgumentNullException(nameof(items));
            if (!(column is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Horizontal) 
                throw new ArgumentException("incorrect ICellLine orientation");

            // Same indexing rule as AddBeforeRow, but for columns, which are Horizontal lines.
            int newLineIndex = test.HasValidIndex ?
                test.Index : 
                ItemIterator.InvalidIndex;

            var index = cells.AddBeforeColumn(test.Line, items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            return new ItemIterator(this, index, newLineIndex);
        }
        
        public ICellLine AddAfterColumn(ICellLine column, IEnumerable<ICell> items)
        {
            if (column is null) throw new ArgumentNullException(nameof(column));
            if (items is null) throw new ArgumentNullException(nameof(items));
            if (!(column is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Horizontal) 
                throw new ArgumentException("incorrect ICellLine orientation");

            // The new column gets the reference index plus one, or InvalidIndex if the reference
            // handle is stale.
            int newLineIndex = test.HasValidIndex ?
                test.Index + 1 : 
                ItemIterator.InvalidIndex;

            var index = cells.AddAfterColumn(test.Line, items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            return new ItemIterator(this, index, newLineIndex);
        }

        public ICellLine AddLastColumn(IEnumerable<ICell> items)
        {
            if (items is null) throw new ArgumentNullException(nameof(items));
            var node = cells.AddLastColumn(items);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
            // Width has already been updated here, so a range that grows to 5 columns gives the
            // new column index 4.
            return new ItemIterator(this, node, Shape.Width - 1);
        }

        /// <summary>
        /// Removes every cell but keeps the offset, so later additions start at the same place.
        /// </summary>
        public void Clear()
        {
            cells.Clear();
            Shape = new ImmutableRectangle(Shape.Offset, ImmutableVector.Zero);

        }

        public void RemoveFirstRow()
        {
            cells.RemoveFirstRow();
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }

        public void RemoveRow(ICellLine row)
        {
            if (row == null) throw new ArgumentNullException(nameof(row));
            if (!(row is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Vertical) 
                throw new ArgumentException("incorrect ICellLine orientation");
            
            // The grid line alone identifies the row, so a handle whose index has gone stale can
            // still be removed.
            cells.RemoveRow(test.Line);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }

        public void RemoveLastRow()
        {
            cells.RemoveLastRow();
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }
        
        public void RemoveFirstColumn()
        {
            cells.RemoveFirstColumn();
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }
        
        public void RemoveColumn(ICellLine column)
        {
            if (column == null) throw new ArgumentNullException(nameof(column));
            if (!(column is ItemIterator test)) 
                throw new ArgumentException("ICellLine issued by a different class");
            if (test.Orientation != IteratorOrientation.Horizontal) 
                throw new ArgumentException("incorrect ICellLine orientation");

            // The column is found through its grid line, so this works even when the handle's
            // index can no longer be read.
            cells.RemoveColumn(test.Line);
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }

        public void RemoveLastColumn()
        {
            cells.RemoveLastColumn();
            Shape = new ImmutableRectangle(Shape.Offset, cells.Size);
        }
        #endregion
        
        #region Proxy methods

        public ImmutableVector Offset => Shape.Offset;
        public ImmutableVector Size => Shape.Size;
        public int X => Shape.X;
        public int Y => Shape.Y;
        public int Width => Shape.Width;
        public int Height => Shape.Height;

        /// <summary>
        /// Converts between sheet and range coordinates. With offset (3,5), absolute (4,7) becomes
        /// relative (1,2), and the reverse conversion adds the offset back.
        /// </summary>
        public ImmutableVector GetRelativePosition(ImmutableVector absolutePosition) => 
            absolutePosition - Offset;
        public ImmutableVector GetAbsolutePosition(ImmutableVector relativePosition) => 
            relativePosition + Offset;
   
        public IEnumerable<ICellLine> GetRowEnumerable()
        {
            // Pairs each grid row with its zero-based position, so every handle yielded here has a
            // current, valid index. Handles returned by the mutators can instead go stale.
            foreach(var x in cells.GetRowEnumerable().Select((row, index) => new { Row = row, Index = index}))
                yield return new ItemIterator(this, x.Row, x.Index);
        }
        
        public IEnumerable<ICellLine> GetColumnEnumerable()
        {
            foreach(var x in cells.GetColumnEnumerable().Select((column, index) => new { Column = column, Index = index}))
                yield return new ItemIterator(this, x.Column, x.Index);
        }

        /// <summary>
        /// Flattens to single cells, going row by row for Vertical and column by column for any
        /// other orientation.
        /// </summary>
        IEnumerable<PositionedCell> IEnumerable2d<PositionedCell>.GetEnumerable(IteratorOrientation orientation) => 
            orientation == IteratorOrientation.Vertical ?
                ((IEnumerable2d<PositionedCell>)this).GetRowEnumerable().SelectMany(x => x) :
                ((IEnumerable2d<PositionedCell>)this).GetColumnEnumerable().SelectMany(x => x);

        /// <summary>
        /// ItemIterator serves as both an ICellLine and a sequence of PositionedCell, so the same
        /// handles back this explicit interface view.
        /// </summary>
        IEnumerable<IEnumerable<PositionedCell>> IEnumerable2d<PositionedCell>.GetRowEnumerable()
        {
            foreach(var x in cells.GetRowEnumerable().Select((row, index) => new { Row = row, Index = index}))
                yield return new ItemIterator(this, x.Row, x.Index);
        }

        IEnumerable<IEnumerable<PositionedCell>> IEnumerable2d<PositionedCell>.GetColumnEnumerable()
        {
            foreach(var x in cells.GetColumnEnumerable().Select((column, index) => new { Column = column, Index = index}))
                yield return new ItemIterator(this, x.Column, x.Index);
        }

        #endregion

        /// <summary>
        /// Copies the cells into a jagged array when called, so later mutations do not show up in
        /// the view. A lookup subtracts the shape origin from absolute coordinates. For example,
        /// with the shape at (3,5), absolute (x=4, y=7) reads rows[2][1].
        /// </summary>
        internal Array2dView<ICell> ToArray2dView()
        {
            var rows = this.GetRowEnumerable().Select(x => x.ToArray()).ToArray();
            var shape = Shape;
            return new Array2dView<ICell>((absoluteY, absoluteX) => rows[absoluteY-shape.Y][absoluteX-shape.X].Cell, shape);
        }

        /// <summary>
        /// A handle to one row (Vertical) or column (Horizontal). It remembers the index the line
        /// had when the handle was made and the range whose offset places its cells.
        /// </summary>
        private class ItemIterator : ICellLine
        {
            /// <summary>
            /// Marks a handle whose position was unknown when it was created.
            /// </summary>
            public const int InvalidIndex = -1;
            private readonly MutableShapeRange Range;
            private readonly int index;

            internal ItemIterator(MutableShapeRange range, LinkedList2d.Line line, int lineIndex)
            {
                Range = range;
                Line = line;
                index = lineIndex;
            }

            public IteratorOrientation Orientation => Line.Orientation;

            /// <summary>
            /// Throws once the index is unknown or the underlying line reports a changed offset.
            /// This stops a handle from an earlier layout from producing wrong positions.
            /// HasValidIndex offers the same test without throwing.
            /// </summary>
            internal int Index
            {
                get
                {
                    if (index == InvalidIndex || Line.HasOffsetChanged) 
                        throw new InvalidOperationException("Collection has been modified");
                    return index;
                }
            }

            internal bool HasValidIndex => index != InvalidIndex && !Line.HasOffsetChanged;
            internal LinkedList2d.Line Line { get; }

            /// <summary>
            /// Index is read for every cell yielded, so a stale handle throws when its first cell
            /// is produced. An empty line yields nothing and never throws.
            /// </summary>
            public IEnumerator<PositionedCell> GetEnumerator()
            {
                foreach (var node in Line.Select((cell, index) => new{Cell = cell, Index = index}))
                    yield return new PositionedCell(node.Cell.Value,
                        (Orientation == IteratorOrientation.Horizontal ?
                            new ImmutableVector(node.Index, Index) :
                            new ImmutableVector(Index, node.Index)) + Range.Offset);
            }

            /// <summary>
            /// Runs the whole enumeration through LINQ, so it carries the same stale-index rules as
            /// GetEnumerator.
            /// </summary>
            public IEnumerable<PositionedCell> Reverse()
            {
                return Enumerable.Reverse(this);
            }

            /// <summary>
            /// Walks every cell to reach the last one, and throws if the line is empty.
            /// </summary>
            public PositionedCell Last()
            {
                return Enumerable.Last(this);
            }

            [ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// A Horizontal line becomes a rectangle one unit wide that spans the range's full
            /// height, and other lines become one unit tall across the full width. Both cases use
            /// Index, so a stale handle throws.
            /// </summary>
            public ImmutableRectangle ToRectangle()
            {
                return Orientation == IteratorOrientation.Horizontal ?
                    new ImmutableRectangle(new ImmutableVector(Range.X + this.Index, Range.Y),
                        new ImmutableVector(1, Range.Height)) :
                    new ImmutableRectangle(new ImmutableVector(Range.X, Range.Y + this.Index),
                        new ImmutableVector(Range.Width, 1));
            }
        }


        #region IEquatable<IRange> methods
        
        /// <summary>
        /// Two ranges are equal when they share the sheet ID, offset and size. Their cell contents
        /// are never compared.
        /// </summary>
        public bool Equals(IRange other)
        {
            if (other == null) return false;

            return Sheet.ID == other.Sheet.ID
                   && Offset == other.Offset
                   && Size == other.Size;
        }

        // ReSharper disable once BaseObjectEqualsIsObjectEquals
        public override bool Equals(object obj) => Equals(obj as IRange);

        /// <summary>
        /// Leaves out the sheet ID, which still agrees with Equals because equal ranges have equal
        /// offset and size. The unchecked block lets the multiply by 397 wrap on overflow instead
        /// of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Offset.GetHashCode() * 397) ^ Size.GetHashCode();
            }
        }

        #endregion
        
        /// <summary>
        /// Gives the sheet ID, offset and size, the same values that Equals compares.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override string ToString() => $"{Sheet.ID} : {Offset}-{Size}";

    }
}
