/*
 * Integer 2D point or offset held as a value type, with component-wise addition, subtraction,
 * negation and scalar scaling, a dot product, and equality on X and Y. Every operator returns a
 * new instance. The only mutable state is a hash-code cache that GetHashCode fills on first use;
 * it takes no part in equality.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorrilia.CoreLib.Maths2d
{
    public struct ImmutableVector : IEquatable<ImmutableVector>
    {
        /// <summary>
        /// Default value of the struct, so X and Y are 0 and the hash cache is empty.
        /// </summary>
        public static readonly ImmutableVector Zero;

        /// <summary>
        /// Null until GetHashCode first runs; since the struct is copied on assignment, a value
        /// cached in one copy is not seen by copies made earlier.
        /// </summary>
        private int? hashcode;

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator +(ImmutableVector vector1, ImmutableVector vector2)
        {
            return new ImmutableVector(vector1.X + vector2.X, vector1.Y + vector2.Y);
        }

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator -(ImmutableVector vector)
        {
            return new ImmutableVector(-vector.X, -vector.Y);
        }

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator -(ImmutableVector vector1, ImmutableVector vector2)
        {
            return new ImmutableVector(vector1.X - vector2.X, vector1.Y - vector2.Y);
        }

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator *(ImmutableVector vector, int scalar)
        {
            return new ImmutableVector(vector.X * scalar, vector.Y * scalar);
        }

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator *(int scalar, ImmutableVector vector)
        {
            return new ImmutableVector(vector.X * scalar, vector.Y * scalar);
        }

        [ExcludeFromCodeCoverage]
        public static ImmutableVector operator /(ImmutableVector vector, int scalar)
        {
            // Integer division truncates toward zero, e.g. [7,-7]/2 gives [3,-3]; a scalar of 0
            // throws DivideByZeroException.
            return new ImmutableVector(vector.X / scalar, vector.Y / scalar);
        }

        [ExcludeFromCodeCoverage]
        public static double operator *(ImmutableVector vector1, ImmutableVector vector2)
        {
            // Products are summed in int arithmetic before widening to double, e.g. [2,3]*[4,5] =
            // 8 + 15 = 23.
            return (vector1.X * vector2.X) + (vector1.Y * vector2.Y);
        }

        [ExcludeFromCodeCoverage]
        public static bool operator ==(ImmutableVector vector1, ImmutableVector vector2)
        {
            return vector1.X == vector2.X && vector1.Y == vector2.Y;
        }

        [ExcludeFromCodeCoverage]
        public static bool operator !=(ImmutableVector vector1, ImmutableVector vector2)
        {
            return !(vector1 == vector2);
        }

        /// <param name="x">A <see cref="int"/> value representing the X coordinate</param>
        /// <param name="y">A <see cref="int"/> value representing the Y coordinate</param>
        public ImmutableVector(int x, int y)
        {
            this.X = x;
            this.Y = y;
            this.hashcode = null;
        }

        /// <summary>
        /// An <see cref="int"/> denoting the horizontal point
        /// </summary>
        public int X { get; }
        /// <summary>
        /// An <see cref="int"/> denoting the vertical point
        /// </summary>
        public int Y { get; }

        public override bool Equals(object o)
        {
            if (o == null || (!(o is ImmutableVector)))
            {
                return false;
            }

            var value = (ImmutableVector)o;
            return this.Equals(value);
        }

        public bool Equals(ImmutableVector value)
        {
            // Only the coordinates are compared; the cached hash is ignored.
            return this.X == value.X && this.Y == value.Y;
        }

        public override int GetHashCode()
        {
            if (!this.hashcode.HasValue)
            {
                // The zero vector hashes to 0 directly; all other values hash through an anonymous
                // type over X and Y, so equal vectors always get equal hashes.
                if (this.X == 0 && this.Y == 0)
                {
                    this.hashcode = 0;
                }
                else
                {
                    this.hashcode = new { this.X, this.Y }.GetHashCode();
                }
            }

            return this.hashcode.Value;
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return $"[{this.X},{this.Y}]";
        }
    }
}
