/*
 * LINQ helpers for positioned cells: row-major sorting, and grouping of a cell sequence into
 * rectangular 2D views. Grouping walks the input once, growing blocks to the right and merging
 * them downward, and keeps each cell in a position-keyed collection. It then builds each view as a
 * lookup into that collection through the selector. It yields the largest blocks for input in
 * row-then-column order, as OrderByRowsAndColumns produces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Linq
{
	public static class Extensions
	{
		public static IEnumerable<T> OrderByRowsAndColumns<T>(this IEnumerable<T> cells)
			where T : IHasPosition
		{
			return cells.OrderBy(c => c.Position.Y)
				.ThenBy(c => c.Position.X);
		}

		// Convert the per-cell enumerable into a list of non-empty rectangular arrays
		public static IEnumerable<Array2dView<PositionedCell<TSource>>> ToArray2dViews<TSource>(this IEnumerable<PositionedCell<TSource>> cells)
			where TSource : ICell
		{
			return cells.ToArray2dViews(x => x);
		}

		public static IEnumerable<Array2dView<TResult>> ToArray2dViews<TSource, TResult>(this IEnumerable<TSource> cells, Func<TSource, TResult> selector)
			where TSource : IHasPosition
		{
			if (cells == null) throw new ArgumentNullException(nameof(cells));

			// Adding a second cell with the same position throws ArgumentException from
			// KeyedCollection.
			CellCollection<TSource> cellReference = new CellCollection<TSource>();
			List<Block> blocks = new List<Block>();
			Block block = null;
			foreach (TSource cell in cells)
			{
				cellReference.Add(cell);

				if (block == null)
				{
					block = new Block(cell.Position);
				}
				else if (cell.Position.Y == block.OffsetY && cell.Position.X == block.OffsetX + block.SizeX)
				{
					// simple extend to the right
					block.SizeX += 1;
				}
				else
				{
					// end of row, store and create new block
					blocks.Add(block);

					block = new Block(cell.Position);
				}

				// Checked after every cell, so a block merges as soon as its width matches the
				// stored block above; e.g. for 2x2 cells in row order, (1,1) widens block [0,1] to
				// 2, matching stored [0,0] of width 2, which grows to height 2.
				Block matchingBlockIfAny = blocks.SingleOrDefault(b => b.OffsetX == block.OffsetX
																	   && b.SizeX == block.SizeX
																	   && b.OffsetY + b.SizeY == block.OffsetY);
				if (matchingBlockIfAny != null)
				{
					matchingBlockIfAny.SizeY += 1;
					// Cleared so the next cell starts a fresh block instead of extending the
					// merged one.
					block = null;
				}
			}

			if (block != null)
				blocks.Add(block);

			// Grouping has already run by this point; only the views are built lazily, and they
			// are built anew on each enumeration.
			return blocks.Select(b => GetArrayView(b, cellReference, selector));
		}

		private static Array2dView<TResult> GetArrayView<TSource, TResult>(Block block, CellCollection<TSource> cellReference, Func<TSource, TResult> selector)
			where TSource : IHasPosition
		{
			return new Array2dView<TResult>
			(
				(y, x) => selector.Invoke(cellReference[new ImmutableVector(x, y)]),
				new ImmutableVector(block.OffsetX, block.OffsetY),
				new ImmutableVector(block.SizeX, block.SizeY)
			);
		}

		private class CellCollection<T> : KeyedCollection<ImmutableVector, T> where T : IHasPosition
		{
			protected override ImmutableVector GetKeyForItem(T item)
			{
				return item.Position;
			}
		}

		private class Block
		{
			public Block(ImmutableVector offset)
			{
				OffsetX = offset.X;
				OffsetY = offset.Y;
				SizeX = 1;
				SizeY = 1;
			}

			public int OffsetX { get; }
			public int OffsetY { get; }
			public int SizeX { get; set; }
			public int SizeY { get; set; }

			public override string ToString()
			{
				return $"Offset : [{OffsetY},{OffsetX}] - Size : [{SizeY},{SizeX}]";
			}
		}
	}
}
