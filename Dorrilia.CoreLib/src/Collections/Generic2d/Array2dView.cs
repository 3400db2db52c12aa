/*
 * Presents a rectangular window onto a 2D source that is read through a function taking (absolute
 * row, absolute column). Callers index the view with coordinates relative to its top-left corner,
 * and the view adds its offset before calling the function. Translate and Resize return new views
 * that share the same function. The nested iterators build on these: ItemIterator walks cells row
 * by row or column by column, and LineIterator yields one single-line view per row or column. A
 * subclass can supply cells by overriding GetItem and using a protected constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.CoreLib.Collections.Generic2d
{
    public class Array2dView<T> : IEnumerable2d<T>
    {
        /// <summary>
        /// Reads a cell at (absoluteY, absoluteX). Every read in this class goes through it, so
        /// derived views and their translated copies share it.
        /// </summary>
        private Func<int, int, T> getItem;

        public Array2dView(Func<int, int, T> getItem, ImmutableVector offset, ImmutableVector size)
            : this(getItem, new ImmutableRectangle(offset, size)) {}

        /// <summary>
        /// Rejecting a negative offset or size keeps absolute coordinates non-negative, because the
        /// indexer only accepts non-negative relative ones.
        /// </summary>
        public Array2dView(Func<int, int, T> getItem, ImmutableRectangle rectangle)
        {
            if (getItem == null)
                throw new ArgumentNullException("getItem");

            if (rectangle.X < 0)
                throw new ArgumentOutOfRangeException("X");

            if (rectangle.Y < 0)
                throw new ArgumentOutOfRangeException("Y");

            if (rectangle.Width < 0)
                throw new ArgumentOutOfRangeException("Width");

            if (rectangle.Height < 0)
                throw new ArgumentOutOfRangeException("Height");

            this.getItem = getItem;
            this.Shape = rectangle;
        }

        protected Array2dView(ImmutableVector offset, ImmutableVector size)
            : this(new ImmutableRectangle(offset, size)) {}

        protected Array2dView(ImmutableRectangle rectangle)
        {
            if (rectangle.X < 0)
                throw new ArgumentOutOfRangeException("X");
            
            if (rectangle.Y < 0)
                throw new ArgumentOutOfRangeException("Y");
            
            if (rectangle.Width < 0)
                throw new ArgumentOutOfRangeException("Width");
            
            if (rectangle.Height < 0)
                throw new ArgumentOutOfRangeException("Height");

            // Binding the virtual GetItem as a delegate dispatches to the subclass override, so
            // Translate and Resize copies of a derived view still read through that override.
            this.getItem = this.GetItem;
            this.Shape = rectangle;
        }

        /// <summary>
        /// Takes row, then column. The checks compare only against this view's own size; the
        /// absolute coordinates passed on are not checked here. For example, in a view at X 2, Y 1
        /// with width 4, this[0, 3] reads getItem(1, 5).
        /// </summary>
        public virtual T this[int relativeY, int relativeX]
        {
            get
            {
                if (relativeX < 0)
                    throw new ArgumentOutOfRangeException("relativeX");

                if (relativeY < 0)
                    throw new ArgumentOutOfRangeException("relativeY");

                if (relativeX >= this.Width)
                    throw new ArgumentOutOfRangeException("relativeX");

                if (relativeY >= this.Height)
                    throw new ArgumentOutOfRangeException("relativeY");

                var absoluteX = relativeX + this.Offset.X;
                var absoluteY = relativeY + this.Offset.Y;

                return this.getItem(absoluteY, absoluteX);
            }
        }

        public T this[ImmutableVector vector] => this[vector.Y, vector.X];

        public ImmutableRectangle Shape { get; }

        public ImmutableVector Offset => this.Shape.Offset;

        public ImmutableVector Size => this.Shape.Size;

        public int X => this.Shape.X;

        public int Y => this.Shape.Y;

        public int Width => this.Shape.Width;

        public int Height => this.Shape.Height;

        /// <summary>
        /// The size is kept, and the shifted offset must stay non-negative or the constructor
        /// throws.
        /// </summary>
        public Array2dView<T> Translate(ImmutableVector delta) => new Array2dView<T>(this.getItem, this.Offset + delta, this.Size);

        /// <summary>
        /// A negative size component makes the constructor throw; nothing compares the new size
        /// with the source's extent.
        /// </summary>
        public Array2dView<T> Resize(ImmutableVector size) => new Array2dView<T>(this.getItem, this.Offset, size);

        public IEnumerable<T> GetEnumerable(IteratorOrientation orientation) => new ItemIterator(this, orientation);

        public IEnumerable<IEnumerable<T>> GetRowEnumerable() => new LineIterator(this, IteratorOrientation.Horizontal);

        public IEnumerable<IEnumerable<T>> GetColumnEnumerable() => new LineIterator(this, IteratorOrientation.Vertical);

        /// <summary>
        /// Reads through getItem directly rather than through the indexer, filling a [Height,
        /// Width] array; an empty view gives an array of zero length.
        /// </summary>
        public virtual T[,] ToArray()
        {
            var result = new T[this.Height, this.Width];
            for (var y = 0; y < this.Height; y++)
            {
                for (var x = 0; x < this.Width; x++)
                {
                    var absoluteX = x + this.Offset.X;
                    var absoluteY = y + this.Offset.Y;

                    result[y, x] = this.getItem(absoluteY, absoluteX);
                }
            }

            return result;
        }

        /// <summary>
        /// Reached only when a subclass uses a protected constructor without overriding this
        /// method.
        /// </summary>
        protected virtual T GetItem(int absoluteY, int absoluteX)
        {
            throw new NotImplementedException("GetItem has not been set");
        }

        protected internal class ItemIterator : IEnumerable<T>
        {
            private Array2dView<T> arrayView;
            private IteratorOrientation orientation;

            internal ItemIterator(Array2dView<T> arrayView, IteratorOrientation orientation)
            {
                if (arrayView == null)
                    throw new ArgumentNullException("arrayView");

                this.arrayView = arrayView;
                this.orientation = orientation;
            }

            /// <summary>
            /// Skip moves the view's corner by offset and shrinks its size by the same amount, so
            /// iteration starts at that cell and still ends at the old far edge: size (4, 3)
            /// skipped by (1, 1) leaves (3, 2). An offset larger than the size makes a size
            /// component negative, which the constructor rejects.
            /// </summary>
            public Array2dView<T>.ItemIterator Skip(ImmutableVector offset) => new Array2dView<T>.ItemIterator(this.arrayView.Translate(offset).Resize(this.arrayView.Size - offset), this.orientation);

            /// <summary>
            /// Take keeps the corner and replaces the size.
            /// </summary>
            public Array2dView<T>.ItemIterator Take(ImmutableVector size) => new ItemIterator(this.arrayView.Resize(size), this.orientation);

            /// <summary>
            /// Lazy: each cell is read through the indexer only when the enumerator reaches it.
            /// Horizontal goes row by row; in the Vertical branch the outer counter runs over
            /// columns. So cells a b / c d yield a, b, c, d or a, c, b, d. Any other orientation
            /// value yields nothing.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                switch (orientation)
                {
                    case IteratorOrientation.Horizontal:
                        for (var row = 0; row < this.arrayView.Height; row++)
                            for (var col = 0; col < this.arrayView.Width; col++)
                                yield return this.arrayView[row, col];
                        break;

                    case IteratorOrientation.Vertical:
                        for (var row = 0; row < this.arrayView.Width; row++)
                            for (var col = 0; col < this.arrayView.Height; col++)
                                yield return this.arrayView[col, row];
                        break;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }

        protected internal class LineIterator : IEnumerable<IEnumerable<T>>
        {
            Array2dView<T> arrayView;
            IteratorOrientation orientation;

            internal LineIterator(Array2dView<T> array, IteratorOrientation orientation)
            {
                if (array == null)
                    throw new ArgumentNullException("array");

                this.arrayView = array;
                this.orientation = orientation;
            }

            /// <summary>
            /// Keeps the same view and only flips whether lines are rows or columns.
            /// </summary>
            public Array2dView<T>.LineIterator Pivot()
            {
                var newOrientation = this.orientation == IteratorOrientation.Horizontal ? IteratorOrientation.Vertical : IteratorOrientation.Horizontal;
                return new Array2dView<T>.LineIterator(this.arrayView, newOrientation);
            }

            /// <summary>
            /// Drops the first count lines by moving the view count along the axis chosen by
            /// orientation and shrinking its size by the same vector. Skipping more lines than
            /// exist makes the size negative and throws.
            /// </summary>
            public Array2dView<T>.LineIterator Skip(int count)
            {
                var offset = (this.orientation == IteratorOrientation.Horizontal) ? new ImmutableVector(0, count) : new ImmutableVector(count, 0);
                return new Array2dView<T>.LineIterator(this.arrayView.Translate(offset).Resize(this.arrayView.Size - offset), this.orientation);
            }

            /// <summary>
            /// Keeps the full extent across each line and sets count as the number of lines.
            /// </summary>
            public Array2dView<T>.LineIterator Take(int count)
            {
                var size = (this.orientation == IteratorOrientation.Horizontal) ? new ImmutableVector(this.arrayView.Width, count) : new ImmutableVector(count, this.arrayView.Height);
                return new Array2dView<T>.LineIterator(this.arrayView.Resize(size), this.orientation);
            }

            // generator pattern
            public IEnumerator<IEnumerable<T>> GetEnumerator()
            {
                // Each line is a one-row (Width by 1) or one-column (1 by Height) view wrapped in
                // an ItemIterator. A view 3 wide and 2 high therefore yields two rows of three
                // cells, or three columns of two.
                switch (orientation)
                {
                    case IteratorOrientation.Horizontal:
                        for (var row = 0; row < this.arrayView.Height; row++)
                        {
                            var offset = new ImmutableVector(x: 0, y: row);
                            var size = new ImmutableVector(x: this.arrayView.Width, y: 1);
                            yield return new ItemIterator(this.arrayView.Translate(offset).Resize(size), IteratorOrientation.Horizontal);
                        }
                        break;

                    case IteratorOrientation.Vertical:
                        for (var row = 0; row < this.arrayView.Width; row++)
                        {
                            var offset = new ImmutableVector(x: row, y: 0);
                            var size = new ImmutableVector(x: 1, y: this.arrayView.Height);
                            yield return new ItemIterator(this.arrayView.Translate(offset).Resize(size), IteratorOrientation.Vertical);
                        }
                        break;
                }
            }

            [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

            public T[,] ToArray() => this.arrayView.ToArray();

            /// <summary>
            /// Returns the underlying view object itself, with any Skip and Take already applied.
            /// </summary>
            public Array2dView<T> ToArray2dView() => this.arrayView;
        }
    }
}
