/*
 * Models a named worksheet that keeps registered cell ranges and an append-only log of insertions
 * and deletions. Insert and Delete validate the rectangle, select the registered ranges it affects
 * for the given direction, log the change, bump Version and return those ranges. The log is never
 * trimmed; ClearModifications only moves a marker, so GetModifications and HasModifications report
 * just the entries appended after the last clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Range;

namespace Dorrilia.Spreadsheet.Sheet
{
    public class Sheet : IAutoAttachSheet, ISheet
    {
        private readonly List<ICellRange> Ranges;
        private readonly LinkedList<Modification> Modifications;
        /// <summary>
        /// Last log node already cleared; null until a clear happens on a non-empty log.
        /// </summary>
        private LinkedListNode<Modification> clearedTo;

        public Sheet(string name, string workbookName)
        {
            if (name == null) throw new ArgumentNullException("name");
            if(workbookName == null) throw new ArgumentNullException("workbookName");
            Name = name;
            WorkbookName = workbookName;
            Ranges = new List<ICellRange>();
            Modifications = new LinkedList<Modification>();
        }

        public long ID { get; set; }
        public string Name { get; set; }
        public string WorkbookName { get; set; }
        public bool HasModifications
        {
            get
            {
                // True once any entry follows the marker; with an empty log both sides are null,
                // so it is false.
                return clearedTo != Modifications.Last;
            }
        }
        public int Version { get; private set; }
        public string FullName => $"[{WorkbookName}]{Name}";
        
        public IEnumerable<ICellRange> Insert(ImmutableRectangle shape, ModificationDirection modificationDirection)
        {
            return Modify(Modification.Insertion, shape, modificationDirection);
        }

        public IEnumerable<ICellRange> Delete(ImmutableRectangle shape, ModificationDirection modificationDirection)
        {
            return Modify(Modification.Deletion, shape, modificationDirection);
        }

        public void RegisterRange(ICellRange range)
        {
            if (range == null) throw new ArgumentNullException("range");
            Ranges.Add(range);
        }
        public IEnumerable<Modification> GetModifications()
        {
            if (Modifications.Count == 0)
                yield break;
            // Resumes after the cleared marker, or from the first entry if never cleared; yields
            // nothing when no entry was added since.
            var node = clearedTo != null ? clearedTo.Next : Modifications.First;
            while (node != null)
            {
                yield return node.Value;
                node = node.Next;
            }
        }
        public void ClearModifications()
        {
            // Clearing an empty log leaves the marker null, so every entry added later is
            // reported.
            clearedTo = Modifications.Last;
        }
        private IEnumerable<ICellRange> Modify(bool modificationType, ImmutableRectangle shape, ModificationDirection modificationDirection)
        {
            if (shape.X < 0)
                throw new ArgumentException("shape.X cannot be < 0");
            if (shape.Y < 0)
                throw new ArgumentException("shape.Y cannot be < 0");
            if (shape.Width < 1)
                throw new ArgumentException("shape.Width cannot be < 1");
            if (shape.Height < 1)
                throw new ArgumentException("shape.Height cannot be < 1");

            // Horizontal picks ranges sharing rows with shape whose right end lies beyond shape's
            // left edge: shape X=3 against a range at X=0 with width 3 is skipped because 3 < 3
            // fails. Vertical mirrors this with columns and rows; the Entire modes need only row
            // or column overlap.
            var affectedRanges = Ranges.Where(range =>
            {
                switch (modificationDirection)
                {
                    case ModificationDirection.Horizontal:
                        return shape.Y + shape.Height > range.Shape.Y &&
                               shape.Y < range.Shape.Y + range.Shape.Height &&
                               shape.X < range.Shape.X + range.Shape.Width;
                    case ModificationDirection.Vertical:
                        return shape.X + shape.Width > range.Shape.X &&
                               shape.X < range.Shape.X + range.Shape.Width &&
                               shape.Y < range.Shape.Y + range.Shape.Height;
                    case ModificationDirection.EntireRows:
                        return shape.Y + shape.Height > range.Shape.Y &&
                               shape.Y < range.Shape.Y + range.Shape.Height;
                    case ModificationDirection.EntireColumns:
                        return shape.X + shape.Width > range.Shape.X &&
                               shape.X < range.Shape.X + range.Shape.Width;
                    default:
                        return false;
                }
            }).ToArray();

            // This check runs before logging, so a failure leaves the log and Version unchanged.
            if(affectedRanges.Any(x => !(x is IMutableShapeRange)))
                throw new InvalidOperationException("Not all affected ranges are mutable");
            // ToArray above fixed the affected set; the ranges are returned to the caller and not
            // changed here.
            Modifications.AddLast(new Modification(modificationType, shape, modificationDirection));
            Version++;
            return affectedRanges;
        }
    }
}
