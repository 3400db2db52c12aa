using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorrilia.CoreLib.Maths2d
{
    /// <summary>
    /// Value equality over position and size. Offset and Size repeat X, Y, Width and Height; both
    /// constructors set all of them, so the two views always agree and == matches Equals.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct ImmutableRectangle : IEquatable<ImmutableRectangle>
    {
        /// <summary>
        /// Initial state that represents a degenerate point of <see cref="ImmutableVector.Zero"/>x <see cref="ImmutableVector.Zero"/>
        /// </summary>
        public static readonly ImmutableRectangle OriginDot = new ImmutableRectangle(0, 0, 0, 0);

        [ExcludeFromCodeCoverage]
        public static bool operator ==(ImmutableRectangle rect1, ImmutableRectangle rect2)
        {
            // Compares the four ints; gives the same answer as Equals because Offset and Size are
            // built from them.
            return rect1.X == rect2.X && rect1.Y == rect2.Y && rect1.Width == rect2.Width && rect1.Height == rect2.Height;
        }

        [ExcludeFromCodeCoverage]
        public static bool operator !=(ImmutableRectangle rect1, ImmutableRectangle rect2)
        {
            return !(rect1 == rect2);
        }

        /// <param name="x">A <see cref="int"/> value representing the upper left X coordinate</param>
        /// <param name="y">A <see cref="int"/> value representing the upper left Y coordinate</param>
        /// <param name="width">A <see cref="int"/> value representing the width range</param>
        /// <param name="height">A <see cref="int"/> value representing the height range</param>
        public ImmutableRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Offset = new ImmutableVector(x, y);
            Size = new ImmutableVector(width, height); // Width, Height
        }

        /// <param name="offset">A <see cref="ImmutableVector"/> representing the Upper Left Point</param>
        /// <param name="size">A <see cref="ImmutableVector"/> value representing the size of the rectangle. The X value denotes the width whereas Y denotes the height</param>
        public ImmutableRectangle(ImmutableVector offset, ImmutableVector size)
        {
            X = offset.X;
            Y = offset.Y;
            Width = size.X;
            Height = size.Y;
            Offset = offset;
            Size = size;
        }

        /// <summary>
        /// A <see cref="int"/> signifying the Upper Left X value
        /// </summary>
        public int X { get; }
        /// <summary>
        /// A <see cref="int"/> signifying the Upper Left Y value
        /// </summary>
        public int Y { get; }
        /// <summary>
        /// A <see cref="int"/> signifying the width of the rectangle
        /// </summary>
        public int Width { get; }
        /// <summary>
        /// A <see cref="int"/> signifying the height of the rectangle
        /// </summary>
        public int Height { get; }

        // Note: Redundant storage for some of the memebers cannot be avoided, hence be explicit here if there is any future changes.
        public ImmutableVector Offset { get; }
        public ImmutableVector Size { get; }

        public ImmutableRectangle Translate(ImmutableVector offset)
        {
            return new ImmutableRectangle(this.Offset + offset, this.Size);
        }

        public ImmutableRectangle Resize(ImmutableVector growthFactor)
        {
            // Adds growthFactor to the size without clamping, so a negative factor can give a
            // negative width or height.
            return new ImmutableRectangle(this.Offset, this.Size + growthFactor);
        }

        /// <summary>
        /// Determines whether a specific <see cref="ImmutableVector"/> point is within the bounding area of this rectangle
        /// </summary>
        /// <param name="position">The position (coordinate) to check against the rectangle</param>
        /// <returns>True if the position passed in is inside the boundary of the rectangle; Otherwise false</returns>
        public bool Contains(ImmutableVector position)
        {
            // Half-open: left and top edges are inside, right and bottom edges outside. Example:
            // (0,0,2,2) contains [1,1] but not [2,0]; zero width or height contains nothing.
            return position.X >= this.X
                   && position.Y >= this.Y
                   && position.X < this.X + this.Width
                   && position.Y < this.Y + this.Height;
        }

        /// <summary>
        /// Determines whether the specified <see cref="ImmutableRectangle"/> intersects with the current rectangle
        /// </summary>
        /// <param name="other">The other rectangle to test the intersect with.</param>
        /// <returns>True if the rectangles intersected; Otherwise false.</returns>
        public bool Intersects(ImmutableRectangle other)
        {
            // Strict comparisons, so rectangles that only share an edge don't intersect. Example:
            // (0,0,2,2) and (2,0,2,2) give false.
            return other.X < this.X + this.Width
                   && this.X < other.X + other.Width
                   && other.Y < this.Y + this.Height
                   && this.Y < other.Y + other.Height;
        }

        public bool Equals(ImmutableRectangle other)
        {
            if (this.Offset.Equals(other.Offset))
            {
                return this.Size.Equals(other.Size);
            }

            return false;
        }

        public override bool Equals(object o)
        {
            if (o == null || (!(o is ImmutableRectangle)))
            {
                return false;
            }

            var value = (ImmutableRectangle)o;
            return this.Equals(value);
        }

        public override int GetHashCode()
        {
            // Hashes the same Offset and Size that Equals compares, so equal rectangles hash
            // equal.
            return new
            {
                this.Offset,
                this.Size
            }.GetHashCode();
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return $"{this.Offset} - {this.Size}";
        }
    }
}
