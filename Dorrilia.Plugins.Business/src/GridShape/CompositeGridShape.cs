/*
 * Combines several grid shapes into one by asking each in turn and returning the first non-empty
 * answer, while its rectangles come from the first shape alone. The shapes are wrapped in Lazy, so
 * a later shape is only built once every earlier one has returned null or nothing for a query.
 */
namespace Dorrilia.Plugins.Business.GridShape
{
    using Dorrilia.CoreLib.Maths2d;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CompositeGridShape<T> : IGridShape<T>
    {
        private readonly Lazy<IGridShape<T>>[] gridShapes;

        public CompositeGridShape(params Lazy<IGridShape<T>>[] gridShapes)
        {
            if (gridShapes == null) { throw new ArgumentNullException(nameof(gridShapes)); }
            // At least one shape is required because the rectangle properties always read index 0.
            if (gridShapes.Length == 0) { throw new ArgumentException($"{nameof(gridShapes)} should contain at elast one item"); }

            this.gridShapes = gridShapes;
        }

        public ImmutableRectangle RowMetaDataRectangle => this.gridShapes[0].Value.RowMetaDataRectangle;

        public ImmutableRectangle ColumnMetaDataRectangle => this.gridShapes[0].Value.ColumnMetaDataRectangle;

        public ImmutableRectangle CellDataRectangle => this.gridShapes[0].Value.CellDataRectangle;

        public IEnumerable<(T, MetaDataPosition)> GetMetaData(ImmutableVector position)
        {
            IEnumerable<(T, MetaDataPosition)> data = null;

            // Any() enumerates each candidate once, so a deferred sequence is run again by whoever
            // consumes the returned one. If no shape matches, the last shape's result, null or
            // empty, is returned.
            foreach (var value in this.gridShapes)
            {
                data = value.Value.GetMetaData(position);
                if (data != null && data.Any())
                {
                    return data;
                }
            }

            return data;
        }

        public IEnumerable<(T, MetaDataPosition)> GetMetaData(MetaDataPosition axis, ImmutableVector position)
        {
            IEnumerable<(T, MetaDataPosition)> data = null;

            // Same first-match rule, with the axis passed through unchanged to each shape.
            foreach (var value in this.gridShapes)
            {
                data = value.Value.GetMetaData(axis, position);
                if (data != null && data.Any())
                {
                    return data;
                }
            }

            return data;
        }

        public IEnumerable<ImmutableVector> GetPositions(IEnumerable<(T, MetaDataPosition)> metaData)
        {
            if (metaData == null) { throw new ArgumentNullException(nameof(metaData)); }

            IEnumerable<ImmutableVector> vector = null;

            // The same metaData sequence is handed to each shape in turn, so it must be safe to
            // enumerate more than once.
            foreach (var value in this.gridShapes)
            {
                vector = value.Value.GetPositions(metaData);
                if (vector != null && vector.Any())
                {
                    return vector;
                }
            }

            return vector;
        }
    }
}
