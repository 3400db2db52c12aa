/*
 * Immutable record of one sheet edit: whether cells were inserted or deleted, the rectangle
 * involved, and its direction.
 */
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Spreadsheet.Sheet
{
    public struct Modification
    {
        /// <summary>
        /// The kind is a plain bool, so ModificationType holds true for Insertion and false for
        /// Deletion.
        /// </summary>
        public const bool Insertion = true;
        public const bool Deletion = false;

        internal Modification(bool modificationType, ImmutableRectangle shape, ModificationDirection modificationDirection)
        {
            ModificationType = modificationType;
            Shape = shape;
            Direction = modificationDirection;
        }
        public bool ModificationType { get; }
        public ImmutableRectangle Shape { get;  }
        public ModificationDirection Direction { get; }
    }
}
