using System.Collections.Generic;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Plugins.Business.GridShape
{
    /// <summary>
    /// The grid shape is the internal representation of the <see cref="ImmutableGrid{T}"/> that we use to extract
    /// and recreate the data.
    /// </summary>
    /// <typeparam name="T">The data type of the meta data</typeparam>
    public interface IGridShape<T>
    {
        /// <summary> Gets the area of the row meta data cells in sheet coordinates.</summary>
        ImmutableRectangle RowMetaDataRectangle { get; }

        /// <summary> Gets the top-left position of the column meta data cells in sheet coordinates. This is
        /// also the left-most position of the aggregate grid.</summary>
        ImmutableRectangle ColumnMetaDataRectangle { get; }

        /// <summary> Gets the top-left position of the data cells in sheet coordinates.</summary>
        ImmutableRectangle CellDataRectangle { get; }
        
        /// <summary>
        /// Given a list of T with axis that they belong to, gets their relative positions 
        /// in the grid shape 
        /// </summary>
        /// <param name="metaData">Meta data</param>
        /// <returns>A list of grid coordinates corresponding to the supplied metadata</returns>
        IEnumerable<ImmutableVector> GetPositions(IEnumerable<(T, MetaDataPosition)> metaData);

        /// <summary>
        /// Given a position in the grid, find the T and axis from anything directly above it in the columns heading or
        /// directly left in the row heading.
        /// </summary>
        /// <param name="position">The grid coordinates that we want to know the metadata of</param>
        /// <returns>A sequence of the metadata and what that metadata represents.</returns>
        IEnumerable<(T, MetaDataPosition)> GetMetaData(ImmutableVector position);
        
        /// <summary>
        /// Given a position in the grid, find the T from anything directly above it in the columns heading or
        /// directly left in the row heading, on a defined axis
        /// </summary>
        /// <param name="axis">The axis that we want metadata from. For example if looking at a row heading cell we may only want the one on the row heading</param>
        /// <param name="position">The grid coordinates that we want to know the metadata of</param>
        /// <returns>A sequence of the metadata and what that metadata represents.</returns>
        IEnumerable<(T, MetaDataPosition)> GetMetaData(MetaDataPosition axis, ImmutableVector position);
    }
}
