/*
 * Stores a grid of values as a torus of nodes, each linked left, right, up and down, so that every
 * row and every column is a circular ring and topLeft is the only root kept. A row or column is
 * inserted by building a new ring and splicing it across the existing perpendicular rings. It is
 * removed by bypassing its nodes in those rings. The first line added fixes the other dimension's
 * length, and every later line must match it. Line walks one ring from a starting node, and
 * LineIterator yields the lines of one orientation by walking a ring of the other. Two version
 * counters, one for row changes and one for column changes, are copied into each handle so that
 * stale handles can be refused.
 */
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Dorrilia.CoreLib.Collections.Generic2d
{
	/// <summary>
	/// The grid is empty exactly when topLeft is null; Width and Height are then zero.
	/// </summary>
	public class LinkedList2d<T> : IEnumerable2d<T>, IEnumerable<T>
	{
		/// <summary>
		/// Default cap on both the number of rows and the number of columns that ToString() prints.
		/// </summary>
		private const int DefaultToStringDistance = 10;

        /// <summary>
        /// Bumped on every row insertion, row removal and Clear. Column handles must carry the
        /// current value to be accepted, because a row change alters the set of nodes a column
        /// holds.
        /// </summary>
        private int rowVersion;

        /// <summary>
        /// Bumped on every column insertion, column removal and Clear. Row handles are checked
        /// against it for the same reason, in the other dimension.
        /// </summary>
        private int colVersion;

        /// <summary>
        /// Every row and column walk starts here. Inserting before the first line, or removing the
        /// first line, moves it so that it stays the first row and first column.
        /// </summary>
        private Node topLeft;

        /// <summary>
        /// A null array yields an empty grid. Otherwise each array row goes through AddLastRow, so
        /// the first row sets Width and every later row must have that same count.
        /// </summary>
        public LinkedList2d(T[,] collection = null)
        {
			if (collection != null)
			{
	            for (int i = 0; i < collection.GetRowCount(); i++)
	                AddLastRow(collection.GetRowEnumerable(i));
			}
        }

        /// <inheritdoc/>
        public int Width { get; private set; }

        /// <inheritdoc/>
        public int Height { get; private set; }

        /// <inheritdoc/>
        public ImmutableVector Size => new ImmutableVector(Width, Height);

        /// <summary>
        /// Omits out of range elements.
        /// </summary>
        public override string ToString() => ToString(DefaultToStringDistance);

        /// <summary>
        /// Omits out of range elements if <paramref name="distance"/> is less than the 
        /// corresponding dimension.
        /// </summary>
        public string ToString(int distance)
        {
            // The distance caps both dimensions: a 20x3 grid printed with the default of 10 shows
            // 10 columns and 3 rows.
            int maxWidth = Math.Min(Width, distance);
            int maxHeight = Math.Min(Height, distance);

            // Covers an empty grid and a zero or negative distance.
            if (maxWidth <= 0 || maxHeight <= 0)
                return string.Empty;

            // Notation is 4 characters wide (3 + p)
            // - N - 
            // The - is padding for the rest of the line
            // p is padding on either side of the notation

            // Find max length of values within maxWidth x maxHeight
            int maxValueLength = GetRowEnumerable().Take(maxHeight)
				.SelectMany(row => row.Take(maxWidth))
				.Max(node => node.ToString().Length);

            // Rows are joined by a separator line of maxWidth - 1 copies of " | ", each
            // left-padded to maxValueLength + 3 so it spans one cell plus one " - ". With cells
            // "1", "22" and "333", maxValueLength is 3 and each copy is "    | ". The pipe then
            // sits at offset 4, the same offset as the dash after each padded cell. Each row
            // already ends in \r\n, so no separator follows the last row.
            return string.Join(string.Concat(Enumerable.Repeat(" | ".PadLeft(maxValueLength + " - ".Length), maxWidth - 1).Append("\r\n"))
                // Take each row
                , GetRowEnumerable().Take(maxHeight).Select(row =>
                {
                    return string.Join(" - "
                        // Take each element in row
                        , row.Take(maxWidth).Select(x =>
                        {
                            string intermediate = x.ToString();
                            // Centres the value and leans left on ties. With maxValueLength 3, "1"
                            // becomes " 1" here and " 1 " after PadRight, while "22" stays "22"
                            // and becomes "22 ".
                            intermediate = intermediate.PadLeft(maxValueLength / 2 + maxValueLength % 2);
                            intermediate = intermediate.PadRight(maxValueLength);
                            return intermediate;
                        })) + "\r\n";
                }));
        }

        #region Add Methods
        // NOTE: all add methods return indexers to the added rows/columns for convenience.
        public Line AddFirstRow(IEnumerable<T> items)
        {
            // An empty grid has no row to insert before, so the call falls through to AddLastRow,
            // which also sets Width.
            if (topLeft == null)
                return AddLastRow(items);

            // The handle is built from topLeft and used at once, so it always carries the current
            // versions.
            return AddBeforeRow(new Line(this, topLeft, IteratorOrientation.Horizontal), items);
        }

        /// <summary>
        /// Places a new ring of Width nodes directly above the given row. When that row was the
        /// first, the new row takes over topLeft.
        /// </summary>
        public Line AddBeforeRow([NotNull] Line row, [NotNull] IEnumerable<T> items)
        {
            if (row == null) throw new ArgumentNullException(nameof(row));
			if (items == null) throw new ArgumentNullException(nameof(items));
			if (row.Origin != this) throw new ArgumentException("row does not belong to this instance.");
			// A column handle from this same grid is refused here too.
			if (row.Orientation != IteratorOrientation.Horizontal) throw new ArgumentException();
			// A row handle is refused once any column was added or removed after it was made,
			// since its ring then holds a different set of nodes. Row changes elsewhere do not
			// invalidate it.
			if (row.ColVersion != colVersion) throw new InvalidOperationException("Collection was modified");

            // Splicing in before the row's first node puts every new node above the given row in
            // its column. This works because AddRow wires each later node from its left
            // neighbour's up and down links.
            Node insertionPoint = row.First();

            // Passing Width makes AddRow throw before anything is linked if items does not hold
            // exactly Width elements.
            var (x, rowAnchor) = AddRow(insertionPoint, items, expectedLineLength: Width);

            // We've already validated the input - no need to handle anymore exceptions
            if (insertionPoint == topLeft)
                topLeft = rowAnchor;

            // Bumping rowVersion makes column handles and column iterators made before this call
            // get refused afterwards.
            ++Height;
            ++rowVersion;
            return new Line(this, rowAnchor, IteratorOrientation.Horizontal);
        }

        public Line AddAfterRow([NotNull] Line row, [NotNull] IEnumerable<T> items)
        {
            if (row == null) throw new ArgumentNullException(nameof(row));
			if (items == null) throw new ArgumentNullException(nameof(items));
			if (row.Origin != this) throw new ArgumentException("row does not belong to this instance.");
			if (row.Orientation != IteratorOrientation.Horizontal) throw new ArgumentException();
			if (row.ColVersion != colVersion) throw new InvalidOperationException("Collection was modified");

			// Inserting before the node under the row's first node puts the new row directly below
			// it. For the bottom row, Down wraps to topLeft, so the new row is appended at the
			// bottom and topLeft stays put.
			Node insertionPoint = row.First().Down;

			(int x, Node rowAnchor) = AddRow(insertionPoint, items, expectedLineLength: Width);

			// We've already validated the input - no need to handle anymore exceptions
			++Height;
			++rowVersion;
			return new Line(this, rowAnchor, IteratorOrientation.Horizontal);
		}

		public Line AddLastRow([NotNull] IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));

            // Inserting before topLeft in its column ring is the same as appending under the
            // bottom row, because that ring wraps from the bottom back to topLeft.
            Node insertionPoint = topLeft;

            // On an empty grid, Width is 0, which AddRow treats as no required length.
            // insertionPoint is also null, so the new row forms its own one-row ring.
            var (x, rowAnchor) = AddRow(insertionPoint, items, expectedLineLength: Width);

            // We're adding the first line
            if (topLeft == null)
            {
                topLeft = rowAnchor;
                // The first row fixes the width that every later row must match.
                Width = x;
            }

            ++Height;
            ++rowVersion;
            return new Line(this, rowAnchor, IteratorOrientation.Horizontal);
        }

        /// <summary>
        /// Builds one horizontal ring and splices it into every column ring just above
        /// insertionPoint's row. It returns the number of nodes placed and the ring's first node.
        /// An expectedLineLength of 0 accepts any non-empty length.
        /// </summary>
        private (int, Node) AddRow(Node insertionPoint, [NotNull] IEnumerable<T> items, int expectedLineLength)
        {
            // The length is checked before any node is linked into the grid.
            var buffered = items.ToList();
            // A length mismatch therefore leaves the grid untouched. With expectedLineLength 0
            // only an empty list throws, on the MoveNext check below.
            if (expectedLineLength > 0 && buffered.Count != expectedLineLength)
                throw new ArgumentException($"{nameof(items)} must contain {expectedLineLength} elements");

            var enumerator = buffered.GetEnumerator();

            // Need to have at least one value to create a row
            if (enumerator.MoveNext() == false)
                throw new ArgumentException("items must contain " + (expectedLineLength == 0 ? "> 0" : expectedLineLength.ToString()) + " elements");

            // there's a value, so make a node for that value
            var rowAnchor = new Node { Value = enumerator.Current };

            // length of row, so far
            int x = 1;

            // Since we're going to be inserting a node at a specific position
            // we need to connect to ourselves
            if (insertionPoint != null)
            {
                // rowAnchor takes insertionPoint's place in its column ring, between the node that
                // was above insertionPoint and insertionPoint itself. With no insertionPoint, the
                // node stays self-linked from its constructor.
                rowAnchor.Down = insertionPoint;
                rowAnchor.Up = insertionPoint.Up;
                rowAnchor.Up.Down = rowAnchor;
                rowAnchor.Down.Up = rowAnchor;
            }

            // We need a node to represent the edge of the row
            var lastNode = rowAnchor;
            // Each later node joins the next column to the right. Its upper neighbour is the node
            // right of the one above its left neighbour, and its lower neighbour is found the same
            // way below. With no existing rows, both resolve to the new node itself, since a lone
            // node points to itself in every direction.
            while (enumerator.MoveNext())
            {
                // Prevent appending to a list whose length is greater than the length of the first list
                if (expectedLineLength > 0 && lastNode.Up.Right.Down == rowAnchor)
                    throw new ArgumentException($"{nameof(items)} must contain {expectedLineLength} elements");

                Node newNode = new Node { Value = enumerator.Current };
                newNode.Left = lastNode;
                newNode.Left.Right = newNode;
                newNode.Up = newNode.Left.Up.Right;
                newNode.Up.Down = newNode;
                newNode.Down = newNode.Left.Down.Right;
                newNode.Down.Up = newNode;

                lastNode = newNode;
                ++x;
            }

            if (expectedLineLength > 0 && x != expectedLineLength)
                throw new ArgumentException($"{nameof(items)} must contain {expectedLineLength} elements");

            // Close the loop
            lastNode.Right = rowAnchor;
            // Until here the new row is an open chain. Once it is closed, a Line walk along it
            // stops when it comes back to rowAnchor.
            rowAnchor.Left = lastNode;

            // x is the row's length, which AddLastRow takes as the new Width when the grid was
            // empty.
            return (x, rowAnchor);
        }

        /// <summary>
        /// An empty grid is handled by AddLastColumn, which also sets Height.
        /// </summary>
        public Line AddFirstColumn(IEnumerable<T> items)
        {
			if (topLeft == null)
				return AddLastColumn(items);

			return AddBeforeColumn(new Line(this, topLeft, IteratorOrientation.Vertical), items);
		}

        public Line AddBeforeColumn([NotNull] Line column, [NotNull] IEnumerable<T> items)
        {
			if (column == null) throw new ArgumentNullException(nameof(column));
			if (items == null) throw new ArgumentNullException(nameof(items));
			if (column.Origin != this) throw new ArgumentException("column does not belong to this instance.");
			if (column.Orientation != IteratorOrientation.Vertical) throw new ArgumentException();
			// A column handle is refused once any row was added or removed after it was made,
			// since rowVersion has moved and the column's node set has changed.
			if (column.RowVersion != rowVersion) throw new InvalidOperationException("Collection was modified");

			// Splicing in before the column's first node puts every new node left of the given
			// column in its row. The new column takes over topLeft when the given column was the
			// first.
			Node insertionPoint = column.First();

			var (y, columnAnchor) = AddColumn(insertionPoint, items, expectedLineLength: Height);

			// We've already validated the input - no need to handle anymore exceptions
			if (insertionPoint == topLeft)
				topLeft = columnAnchor;

			// Bumping colVersion makes row handles and row iterators made before this call get
			// refused afterwards.
			++Width;
			++colVersion;
			return new Line(this, columnAnchor, IteratorOrientation.Vertical);
		}

        public Line AddAfterColumn([NotNull] Line column, [NotNull] IEnumerable<T> items)
        {
			if (column == null) throw new ArgumentNullException(nameof(column));
			if (items == null) throw new ArgumentNullException(nameof(items));
			if (column.Origin != this) throw new ArgumentException("column does not belong to this instance.");
			if (column.Orientation != IteratorOrientation.Vertical) throw new ArgumentException();
			if (column.RowVersion != rowVersion) throw new InvalidOperationException("Collection was modified");

			// For the rightmost column, Right wraps to topLeft's column, so the new column is
			// appended at the far right and topLeft stays put.
			Node insertionPoint = column.First().Right;

			var (y, columnAnchor) = AddColumn(insertionPoint, items, expectedLineLength: Height);

			// We've already validated the input - no need to handle anymore exceptions
			++Width;
			++colVersion;
			return new Line(this, columnAnchor, IteratorOrientation.Vertical);
		}

        public Line AddLastColumn([NotNull] IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));

            // Inserting before topLeft in its row ring appends after the rightmost column. On an
            // empty grid, Height is 0, so any non-empty length is taken and then becomes Height.
            Node insertionPoint = topLeft;

            var (y, columnAnchor) = AddColumn(insertionPoint, items, expectedLineLength: Height);

            if (topLeft == null)
            {
                topLeft = columnAnchor;
                Height = y;
            }

            ++Width;
            ++colVersion;
            return new Line(this, columnAnchor, IteratorOrientation.Vertical);
        }

        /// <summary>
        /// Axis-swapped twin of AddRow. It builds a vertical ring, splices it into every row ring
        /// just left of insertionPoint's column, and returns the count placed and the ring's top
        /// node.
        /// </summary>
        private (int, Node) AddColumn(Node insertionPoint, IEnumerable<T> items, int expectedLineLength)
        {
            // The length is checked before any node is linked into the grid.
            var buffered = items.ToList();
            if (expectedLineLength > 0 && buffered.Count != expectedLineLength)
                throw new ArgumentException($"{nameof(items)} must contain {expectedLineLength} elements");

            var enumerator = buffered.GetEnumerator();

            // Need to enumerate at least one value to add a column
            if (enumerator.MoveNext() == false)
                throw new ArgumentException("items must contain " + (expectedLineLength == 0 ? "> 0" : expectedLineLength.ToString()) + " elements");

            // there's a value, so make a node for that value
            var columnAnchor = new Node { Value = enumerator.Current };
            int y = 1;

            if (insertionPoint != null)
            {
                // columnAnchor takes insertionPoint's slot in its row ring, between
                // insertionPoint's former left neighbour and insertionPoint itself.
                columnAnchor.Right = insertionPoint;
                columnAnchor.Left = insertionPoint.Left;
                columnAnchor.Left.Right = columnAnchor;
                columnAnchor.Right.Left = columnAnchor;
            }

            // We need a node to represent the bottom edge of the column
            var lastNode = columnAnchor;
            // Each later node joins the row below. Its left neighbour is the node below the one
            // left of the node above it, and its right neighbour is found likewise. On an empty
            // grid both resolve to the new node itself.
            while(enumerator.MoveNext())
            {
                // Prevent appending to a list whose length is more than the column
                if (expectedLineLength > 0 && lastNode.Left.Down.Right == columnAnchor)
                    throw new ArgumentException($"{ nameof(items) } must contain { expectedLineLength } elements");

                Node newNode = new Node { Value = enumerator.Current };
                newNode.Up = lastNode;
                newNode.Up.Down = newNode;
                newNode.Left = newNode.Up.Left.Down;
                newNode.Left.Right = newNode;
                newNode.Right = newNode.Up.Right.Down;
                newNode.Right.Left = newNode;

                lastNode = newNode;
                ++y;
            }

            if (expectedLineLength > 0 && y != expectedLineLength)
                throw new ArgumentException($"{nameof(items)} must contain {expectedLineLength} elements");

            // Close the loop
            lastNode.Down = columnAnchor;
            // Closing the vertical ring lets a downward Line walk stop when it comes back to
            // columnAnchor.
            columnAnchor.Up = lastNode;

            return (y, columnAnchor);
        }
        #endregion

        #region Remove Methods
        /// <summary>
        /// Dropping the root detaches every node from this grid. Both versions move, so every
        /// existing row and column handle and iterator is refused. Width and Height return to 0,
        /// which lets the next AddLastRow or AddLastColumn call accept any length.
        /// </summary>
        public void Clear()
        {
            topLeft = null;
            Height = 0;
            Width = 0;
            ++rowVersion;
            ++colVersion;
        }

        /// <summary>
        /// The handle wraps topLeft, so the row removed is the first one, and RemoveRow moves
        /// topLeft down.
        /// </summary>
        public void RemoveFirstRow()
        {
            RemoveRow(new Line(this, topLeft, IteratorOrientation.Horizontal));
        }

		public void RemoveRow(Line row)
        {
			if (row == null) throw new ArgumentNullException(nameof(row));
			if (row.Origin != this) throw new ArgumentException("row does not belong to this instance.");
			if (row.Orientation != IteratorOrientation.Horizontal) throw new ArgumentException();
			if (row.ColVersion != colVersion) throw new InvalidOperationException("Collection was modified");

			// A single remaining row is cleared rather than unlinked. Its nodes are the only
			// members of their column rings, so bypassing them would change nothing, and topLeft
			// and Width must also reset.
			if (Height == 1)
            {
                Clear();
            }
            else
            {
                Node removalPoint = row.First();

                // Shift TopLeft if the row being operated on has it
                if (removalPoint == topLeft)
                    topLeft = topLeft.Down;

                // topLeft has already moved off this row, so it stays reachable after the
                // unlinking.
                RemoveRow(removalPoint);
                --Height;
                ++rowVersion;
            }
        }

        public void RemoveLastRow()
        {
            // The static type is IEnumerable<Line>, so Enumerable.Reverse buffers every row handle
            // to reach the bottom one. On an empty grid, First throws InvalidOperationException.
            var row = GetRowEnumerable().Reverse().First();
            RemoveRow(row);
        }

        /// <summary>
        /// Walks the row's own horizontal ring and bypasses each node in its column ring. The
        /// removed nodes keep their Right links, which lets the walk reach every one of them and
        /// stop back at removalPoint.
        /// </summary>
        private void RemoveRow(Node removalPoint)
        {
            Node curr = removalPoint;

            do
            {
                curr.Up.Down = curr.Down;
                curr.Down.Up = curr.Up;

                curr = curr.Right;
            } while (curr != removalPoint);
        }

        public void RemoveFirstColumn()
        {
            // The handle wraps topLeft, so the column removed is the first one, and RemoveColumn
            // moves topLeft right.
            RemoveColumn(new Line(this, topLeft, IteratorOrientation.Vertical));
        }

		public void RemoveColumn(Line column)
		{
			if (column == null) throw new ArgumentNullException(nameof(column));
			if (column.Origin != this) throw new ArgumentException("column does not belong to this instance.");
			if (column.Orientation != IteratorOrientation.Vertical) throw new ArgumentException();
			if (column.RowVersion != rowVersion) throw new InvalidOperationException("Collection was modified");

			// A single remaining column is cleared for the same reason a single row is: bypassing
			// its nodes in one-node row rings would change nothing.
			if (Width == 1)
            {
                Clear();
            }
            else
            {
				Node removalPoint = column.First();

				if (removalPoint == topLeft)
					topLeft = topLeft.Right;

				// topLeft has already moved off this column, so it stays reachable after the
				// unlinking.
				RemoveColumn(removalPoint);
				--Width;
				++colVersion;
			}
		}

        public void RemoveLastColumn()
        {
            // Enumerable.Reverse buffers every column handle to reach the rightmost one; each
            // handle carries the current versions, so RemoveColumn accepts it.
            var column = GetColumnEnumerable().Reverse().First();
            RemoveColumn(column);
        }

        /// <summary>
        /// Bypasses each node of the column in its row ring, following the column's untouched Down
        /// links back to removalPoint.
        /// </summary>
        private void RemoveColumn(Node removalPoint)
        {
            Node curr = removalPoint;

            do
            {
                curr.Right.Left = curr.Left;
                curr.Left.Right = curr.Right;

                curr = curr.Down;
            } while (curr != removalPoint);
        }
        #endregion

        #region Iterators
        /// <summary>
        /// Flattens line by line: Horizontal gives row-major order and Vertical gives column-major
        /// order, both starting from topLeft.
        /// </summary>
        public IEnumerable<Node> GetEnumerable(IteratorOrientation orientation)
        {
            return GetLineEnumerable(orientation)
                .SelectMany(x => x);
        }

        public IEnumerable<Line> GetRowEnumerable() => GetLineEnumerable(IteratorOrientation.Horizontal);

        public IEnumerable<Line> GetColumnEnumerable() => GetLineEnumerable(IteratorOrientation.Vertical);

        /// <summary>
        /// The interface cast picks the value-yielding GetEnumerable rather than the public
        /// node-yielding one, so values come out row by row.
        /// </summary>
        [ExcludeFromCodeCoverage]
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable2d<T>)this).GetEnumerable(IteratorOrientation.Horizontal).GetEnumerator();

        [ExcludeFromCodeCoverage]
        IEnumerator IEnumerable.GetEnumerator() => (this as IEnumerable<T>).GetEnumerator();

        /// <summary>
        /// Nodes are turned into values through Node's implicit conversion to T.
        /// </summary>
        IEnumerable<T> IEnumerable2d<T>.GetEnumerable(IteratorOrientation orientation)
        {
            return GetLineEnumerable(orientation)
                .SelectMany(line => line)
                .Select(node => (T)node);
        }

        IEnumerable<IEnumerable<T>> IEnumerable2d<T>.GetRowEnumerable() => GetRowEnumerable().Select(line => line.Select(node => (T)node));

        IEnumerable<IEnumerable<T>> IEnumerable2d<T>.GetColumnEnumerable() => GetColumnEnumerable().Select(line => line.Select(node => (T)node));

        private IEnumerable<Line> GetLineEnumerable(IteratorOrientation orientation)
        {
            // Returning an empty sequence here means no Line is ever built on a null topLeft
            // through this path.
            if (topLeft == null)
                return Enumerable.Empty<Line>();

            // The iterator keeps the current topLeft, so a later move of topLeft does not change
            // where it starts.
            return new LineIterator(this, topLeft, orientation);
        }
        #endregion

        /// <summary>
        /// Handle on one ring, defined by a starting node, an axis and a direction. It records both
        /// versions at creation so the list can tell whether the handle is stale.
        /// </summary>
        public class Line : IEnumerable<Node>
        {
            public IteratorOrientation Orientation { get; }

            private readonly IteratorDirection Direction;
            /// <summary>
            /// Chosen once in the constructor from orientation and direction, so the enumerator
            /// only applies it.
            /// </summary>
            private readonly Func<Node, Node> MoveNext;

            protected internal Line(LinkedList2d<T> origin, Node startingNode
                , IteratorOrientation orientation) :
                this(origin, startingNode, orientation, IteratorDirection.Forwards)
            {
            }

            private Line(LinkedList2d<T> origin, Node startingNode
                , IteratorOrientation orientation, IteratorDirection direction)
            {
                Origin = origin;
                RowVersion = origin.rowVersion;
                ColVersion = origin.colVersion;

                StartingNode = startingNode;
                Orientation = orientation;
                Direction = direction;

				if (orientation == IteratorOrientation.Horizontal && direction == IteratorDirection.Forwards)
				{
					MoveNext = current => current.Right;
				}
				else if (orientation == IteratorOrientation.Horizontal && direction == IteratorDirection.Backwards)
				{
					MoveNext = current => current.Left;
				}
				else if (orientation == IteratorOrientation.Vertical && direction == IteratorDirection.Forwards)
				{
					MoveNext = current => current.Down;
				}
				else if (orientation == IteratorOrientation.Vertical && direction == IteratorDirection.Backwards)
				{
					MoveNext = current => current.Up;
				}
            }

            /// <summary>
            /// True for a row when rows were added or removed since the handle was made, and for a
            /// column when columns were. Such changes can shift the line's position without
            /// changing its nodes, unlike the version the list checks before accepting a handle.
            /// </summary>
            public bool HasOffsetChanged { get => Orientation == IteratorOrientation.Horizontal ? Origin.rowVersion != RowVersion : Origin.colVersion != ColVersion; }

            /// <summary>
            /// The <see cref="Origin"/> <see cref="LinkedList2d{T}"/> instance.
            /// </summary>
            internal LinkedList2d<T> Origin { get; }

			/// <summary>
			/// The <see cref="Origin"/>.<see cref="LinkedList2d{T}.rowVersion"/> at the time of instantiation.
			/// </summary>
			internal int RowVersion { get; }

			/// <summary>
			/// The <see cref="Origin"/>.<see cref="LinkedList2d{T}.colVersion"/> at the time of instantiation.
			/// </summary>
			internal int ColVersion { get; }

			/// <summary>
			/// This is the first node of this iterator.
			/// </summary>
			internal Node StartingNode { get; }

            private IEnumerable<Node> ReverseIterator() => new Line(Origin, StartingNode, Orientation, Direction == IteratorDirection.Forwards ? IteratorDirection.Backwards : IteratorDirection.Forwards);

            /// <summary>
            /// The opposite-direction walk from StartingNode yields StartingNode and then its
            /// predecessor, so skipping one item picks the last node in forward order. For row a b
            /// c starting at a, the reverse walk is a c b, the new start is c, and Reverse yields c
            /// b a. In a one-node ring nothing is left after Skip, so DefaultIfEmpty falls back to
            /// StartingNode.
            /// </summary>
            public IEnumerable<Node> Reverse() => new Line(Origin, ReverseIterator().Skip(1).DefaultIfEmpty(StartingNode).First(), Orientation, Direction == IteratorDirection.Forwards ? IteratorDirection.Backwards : IteratorDirection.Forwards);

            /// <summary>
            /// For row a b c starting at a, this is c, the node just before StartingNode in the
            /// ring.
            /// </summary>
            public Node Last() => Reverse().First();

            /// <summary>
            /// The do-while yields StartingNode before testing, so a one-node ring still gives one
            /// item. Links are read live at each step.
            /// </summary>
            public IEnumerator<Node> GetEnumerator()
            {
                var curr = StartingNode;

                do
                {
                    yield return curr;

                    curr = MoveNext(curr);
                }
                while (curr != StartingNode);
            }

            [ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }

        /// <summary>
        /// Yields the lines of one orientation by walking the first line of the other. For rows it
        /// walks the column ring through topLeft and starts a row Line at each node of it.
        /// </summary>
        public class LineIterator : IEnumerable<Line>
        {
            private readonly LinkedList2d<T> Origin;
            /// <summary>
            /// Holds the perpendicular axis's version, taken when the iterator is made rather than
            /// when enumeration starts. A column change between GetRowEnumerable and the first
            /// MoveNext therefore already throws on the first line.
            /// </summary>
            private readonly int originVersion;
            private readonly IteratorOrientation Orientation;
            private readonly Line AnchorLine;

            /// <summary>
            /// Lines of one orientation are found by walking the other orientation from startingNode.
            /// </summary>
            internal LineIterator(LinkedList2d<T> origin, Node startingNode, IteratorOrientation orientation)
                : this(origin, orientation, new Line(origin, startingNode, orientation == IteratorOrientation.Horizontal ? IteratorOrientation.Vertical : IteratorOrientation.Horizontal))
            {
            }

            private LineIterator(LinkedList2d<T> origin, IteratorOrientation orientation, Line anchorLine)
            {
                Origin = origin;
                originVersion = orientation == IteratorOrientation.Horizontal ? origin.colVersion : origin.rowVersion;
                Orientation = orientation;
                AnchorLine = anchorLine;
            }

            [Obsolete("Revisit usage of this method")]
            [ExcludeFromCodeCoverage]
            public IEnumerable<Line> Reverse() => new LineIterator(Origin, Orientation, AnchorLine.Reverse() as Line);

			[Obsolete("Revisit usage of this method")]
			[ExcludeFromCodeCoverage]
			public Line Last() => Reverse().First();

            /// <summary>
            /// Only the perpendicular axis's version is compared, so a line of the same orientation
            /// can be added during the walk without throwing. The walk follows the live links as it
            /// goes.
            /// </summary>
            public IEnumerator<Line> GetEnumerator()
            {
                foreach (var node in AnchorLine)
                {
                    // The check runs before each line is yielded. A modification made during
                    // enumeration throws when the next line is requested.
                    // A starting node no longer linked into its ring means its line was removed.
                    if (Orientation == IteratorOrientation.Horizontal
                        ? originVersion != Origin.colVersion || AnchorLine.StartingNode.Up.Down != AnchorLine.StartingNode
                        : originVersion != Origin.rowVersion || AnchorLine.StartingNode.Left.Right != AnchorLine.StartingNode)
                        throw new InvalidOperationException("Collection was modified");

                    // Each Line is created when the walk reaches it, so it carries the list's
                    // versions at that moment.
                    yield return new Line(Origin, node, Orientation);
                }
            }

			[ExcludeFromCodeCoverage]
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// One cell of the torus. Its four links are internal, so only this assembly rewires them,
        /// while Value can be set from anywhere.
        /// </summary>
        public class Node
        {
            /// <summary>
            /// Lets a node be used wherever a T is expected; the IEnumerable2d members use this to
            /// turn nodes into values.
            /// </summary>
            public static implicit operator T(Node node) => node.Value;

            /// <summary>
            /// Self-links in all four directions make a lone node a 1x1 torus, which AddRow and
            /// AddColumn rely on when the grid is empty.
            /// </summary>
            public Node()
            {
                Up = this;
                Down = this;
                Left = this;
                Right = this;
            }

            public T Value { get; set; }

			internal Node Left { get; set; }

			internal Node Right { get; set; }

			internal Node Up { get; set; }

			internal Node Down { get; set; }

            /// <summary>
            /// LinkedList2d.ToString measures and pads cells from this text, so it sets each cell's
            /// printed form.
            /// </summary>
            public override string ToString() => Value.ToString();
        }
    }
}
