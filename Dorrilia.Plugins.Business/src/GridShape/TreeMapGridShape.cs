/*
 * Maps a grid of cells labelled by sets of row, column and page labels in both directions: from a
 * cell position to its labels, and from a set of labels to the cell positions that carry them. The
 * constructor lays out three rectangles (row labels on the left, column labels on top, cells after
 * both) and builds one TreeMap per axis. Each TreeMap is a prefix tree over the sorted label sets,
 * where a leaf marks a set ending there and records which row or column indexes carry it.
 * GetPositions asks both trees which stored sets fall inside the request and keeps the row–column
 * pairs that together cover it. Two extension methods turn a flat cell index into a position and
 * its labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Plugins.Business.GridShape
{
	public class TreeMapGridShape<T> : IGridShape<T>
	{
		/// <summary>
		/// Label set of each row, indexed by row number; the column array below works the same way
		/// per column.
		/// </summary>
		private readonly IEnumerable<T>[] RowMetaData;
		private readonly IEnumerable<T>[] ColumnMetaData;
		/// <summary>
		/// Labels shared by every cell; never null after construction.
		/// </summary>
		private readonly IEnumerable<T> PageMetaData;
		/// <summary>
		/// Prefix trees over the row and column label sets, queried only by GetPositions.
		/// </summary>
		private TreeMap rowMap;
		private TreeMap colMap;

		public TreeMapGridShape(IEnumerable<IEnumerable<T>> rowMetaData, IEnumerable<IEnumerable<T>> columnMetaData, T emptySetKey, IEnumerable<T> pageMetaData = null, int? columnDimensionCount = null, int? rowDimensionCount = null)
		{
			//================
			//Validate arguments

			if (rowMetaData == null)
			{
				throw new ArgumentNullException(nameof(rowMetaData));
			}

			if (columnMetaData == null)
			{
				throw new ArgumentNullException(nameof(columnMetaData));
			}

			//================

			RowMetaData = rowMetaData.ToArray();
			ColumnMetaData = columnMetaData.ToArray();
			PageMetaData = pageMetaData ?? Enumerable.Empty<T>();

			// The width is the size of the largest row label set; it falls back to 1 only when
			// there are no sets at all, and is 0 if every set is empty.
			int rowMetaDataWidth = RowMetaData.Any() ? RowMetaData.Max(x => x.Count()) : 1;
			int columnMetaDataHeight = ColumnMetaData.Any() ? ColumnMetaData.Max(x => x.Count()) : 1;

			// Example: row sets {A} and {A,B} with three one-label column sets give a label width
			// of 2 and a height of 1, so the cells start at (2,1) and span 3 by 2. Explicit counts
			// change only the cell area's size.
			RowMetaDataRectangle = new ImmutableRectangle(0, columnMetaDataHeight, rowMetaDataWidth, Math.Max(1, RowMetaData.Length));
			ColumnMetaDataRectangle = new ImmutableRectangle(rowMetaDataWidth, 0, Math.Max(1, ColumnMetaData.Length), columnMetaDataHeight);
			CellDataRectangle = new ImmutableRectangle(rowMetaDataWidth, columnMetaDataHeight, columnDimensionCount ?? Math.Max(1, ColumnMetaData.Length), rowDimensionCount ?? Math.Max(1, RowMetaData.Length));

			rowMap = new TreeMap(RowMetaData, emptySetKey);
			colMap = new TreeMap(ColumnMetaData, emptySetKey);
		}

		public ImmutableRectangle RowMetaDataRectangle { get; }

		public ImmutableRectangle ColumnMetaDataRectangle { get; }

		public ImmutableRectangle CellDataRectangle { get; }

		public IEnumerable<(T, MetaDataPosition)> GetMetaData(ImmutableVector position)
		{
			// The position is relative to the cell area, so the offset is added before testing it
			// against the rectangle in whole-grid terms.
			if (!CellDataRectangle.Contains(position + CellDataRectangle.Offset))
			{
				yield break;
			}

			foreach (T rowMeta in position.Y < RowMetaData.Length ? RowMetaData[position.Y] : Enumerable.Empty<T>())
			{
				yield return (rowMeta, MetaDataPosition.Row);
			}

			foreach (T columnMeta in position.X < ColumnMetaData.Length ? ColumnMetaData[position.X] : Enumerable.Empty<T>())
			{
				yield return (columnMeta, MetaDataPosition.Column);
			}

			foreach (T pageMeta in PageMetaData)
			{
				yield return (pageMeta, MetaDataPosition.Page);
			}
		}

		public IEnumerable<(T, MetaDataPosition)> GetMetaData(MetaDataPosition axis, ImmutableVector position)
		{
			// Page labels apply to every cell, so they are returned even for positions outside the
			// cell area.
			if (!CellDataRectangle.Contains(position + CellDataRectangle.Offset) && axis != MetaDataPosition.Page)
			{
				yield break;
			}

			switch(axis)
			{
				case MetaDataPosition.Page:
					foreach (T pageMeta in PageMetaData)
					{
						yield return (pageMeta, MetaDataPosition.Page);
					}
					break;
				case MetaDataPosition.Row:
					// When a row count was passed to the constructor, the cell area can reach
					// past the row label sets, so rows beyond them have no labels.
					foreach (T rowMeta in position.Y < RowMetaData.Length ? RowMetaData[position.Y] : Enumerable.Empty<T>())
					{
						yield return (rowMeta, MetaDataPosition.Row);
					}
					break;
				case MetaDataPosition.Column:
					foreach (T columnMeta in position.X < ColumnMetaData.Length ? ColumnMetaData[position.X] : Enumerable.Empty<T>())
					{
						yield return (columnMeta, MetaDataPosition.Column);
					}
					break;
			}
		}

		public IEnumerable<ImmutableVector> GetPositions(IEnumerable<(T, MetaDataPosition)> metaData)
		{
			if (metaData == null)
			{
				throw new ArgumentNullException(nameof(metaData));
			}

			// Only labels count, not their axis. Page labels are dropped because they sit in
			// neither tree, and sorting lets the union test below compare sequences directly.
			T[] distinctMetaData = metaData.Select(x => x.Item1).Distinct().Except(PageMetaData).OrderBy(x => x).ToArray();

			// If nothing is left after removing page labels, GetPartialPaths throws an
			// ArgumentException.
			IEnumerable<TreeMap.PartialPath> rowPaths = rowMap.GetPartialPaths(distinctMetaData);
			IEnumerable<TreeMap.PartialPath> colPaths = colMap.GetPartialPaths(distinctMetaData);

			// Example: rows {A} and {}, column {B}, request A,B. The row paths are (0,[A]) and
			// (1,[]), and the column path is (0,[B]). Pair (0,0) covers A,B and is kept. Pair
			// (1,0) covers only B and is dropped.
			return new[] { rowPaths, colPaths }
				.CartesianProduct()
				.Select(x => x.ToArray())
				.Where(paths =>
					paths.Any(path => path.LocatedPathItems.Length == distinctMetaData.Length) ||
					distinctMetaData.SequenceEqual(
						paths.Aggregate(
							Enumerable.Empty<T>(),
							(set, next) => set.Concat(next.LocatedPathItems))
						.Distinct().OrderBy(x => x)))
				.Select(paths => new ImmutableVector(paths[1].Index, paths[0].Index))
				.ToArray();
		}

		/// <summary>
		/// Stores each label set as a path of its sorted labels from the root. A leaf marks where a
		/// set ends and lists the positions of every set equal to it.
		/// </summary>
		internal class TreeMap
		{
			private readonly T EmptySetKey;
			private readonly TreeNode Root;
			private readonly HashSet<T> AllMetaData;
			private readonly NodeDictionary AllNodes;

			public TreeMap(IEnumerable<IEnumerable<T>> metaData, T emptySetKey = default)
			{
				//================
				//Validate arguments

				if (metaData == null)
				{
					throw new ArgumentNullException(nameof(metaData));
				}
				//================

				EmptySetKey = emptySetKey;
				Root = new TreeRoot();
				AllMetaData = new HashSet<T>();
				AllNodes = new NodeDictionary();

				// The position in the input sequence is kept, because that is the row or column
				// index the leaf records.
				foreach (var dataSet in metaData.Select((x, index) => new { DataSet = x, Index = index }))
				{
					// Sorting makes {B,A} and {A,B} share one path. It needs T to be orderable by
					// the default comparer.
					T[] orderedDataSet = dataSet.DataSet.OrderBy(x => x).ToArray();
					if (orderedDataSet.Length == 0)
					{
						// All empty sets share a single leaf under the root, keyed by the
						// empty-set key.
						if (!Root.ChildNodes.ContainsKey(EmptySetKey))
						{
							TreeNode newNode = Root.AddLeaf(EmptySetKey);
							AllNodes.Add(newNode);
						}

						TreeLeaf child = (TreeLeaf)Root.ChildNodes[EmptySetKey];
						child.Indexes.Add(dataSet.Index);
						continue;
					}

					TreeNode node = Root;
					for (int i = 0; i < orderedDataSet.Length; i++)
					{
						//================
						//Add item to metadata

						if (orderedDataSet[i].Equals(EmptySetKey))
						{
							// The empty-set key is reserved for that root leaf, so it may not
							// appear inside a non-empty set.
							throw new ArgumentException("Cannot nest empty set");
						}

						if (!AllMetaData.Contains(orderedDataSet[i]))
						{
							AllMetaData.Add(orderedDataSet[i]);
						}

						//================

						//================
						//Add new nodes/leaves to the tree

						if (i == orderedDataSet.Length - 1)
						{
							if (!node.ChildNodes.ContainsKey(orderedDataSet[i]))
							{
								TreeNode newNode = node.AddLeaf(orderedDataSet[i]);
								AllNodes.Add(newNode);
							}
							else if (!(node.ChildNodes[orderedDataSet[i]] is TreeLeaf))
							{
								//Change node into a leaf
								IDictionary<T, TreeNode> childNodes = node.ChildNodes[orderedDataSet[i]].ChildNodes;
								// This removes only the branch being replaced, not every node
								// stored under this label.
								AllNodes[orderedDataSet[i]].Remove(node.ChildNodes[orderedDataSet[i]]);
								node.ChildNodes.Remove(orderedDataSet[i]);
								// The new leaf takes over the old branch's children so that longer
								// sets stored earlier stay reachable. Those children still name
								// the old branch as their parent, which has the same label and
								// parent, so walks toward the root see the same labels.
								TreeNode newNode = node.AddLeaf(orderedDataSet[i], childNodes);
								AllNodes.Add(newNode);
							}

							// Duplicate sets reach the same leaf, which then holds several
							// indexes.
							TreeLeaf child = (TreeLeaf)node.ChildNodes[orderedDataSet[i]];
							child.Indexes.Add(dataSet.Index);
						}
						else if (!node.ChildNodes.ContainsKey(orderedDataSet[i]))
						{
							TreeNode newNode = node.AddBranch(orderedDataSet[i]);
							AllNodes.Add(newNode);
							node = newNode;
						}
						else
						{
							// Walking into an existing leaf is allowed; a leaf gains children when
							// a shorter set ended there first.
							node = node.ChildNodes[orderedDataSet[i]];
						}

						//================
					}
				}
			}

			/// <summary>
			/// Returns stored sets that are subsets of the request, each with the requested labels
			/// found on it. Example: sets {A} at 0, {A,B} at 1 and {} at 2, with request A,B, give
			/// (0,[A]), (1,[A,B]) and (2,[]).
			/// </summary>
			public IEnumerable<PartialPath> GetPartialPaths(T[] path)
			{
				//================
				//Validate arguments

				if (path == null)
				{
					throw new ArgumentNullException(nameof(path));
				}

				if (path.Length == 0)
				{
					throw new ArgumentException("path cannot be empty");
				}
				//================

				path = path.Distinct().ToArray();

				//================
				//Get unique nodes that could be part of vector

				var nodes = new HashSet<TreeNode>(
					path
					.Where(pathPart => AllNodes.ContainsKey(pathPart))
					.SelectMany(pathPart => AllNodes[pathPart]));

				if (AllNodes.ContainsKey(EmptySetKey))
				{
					// Single holds because only the root can own a node under the empty-set key.
					// That leaf qualifies for any request, because its lone label is matched by
					// key rather than by the request.
					nodes.Add(AllNodes[EmptySetKey].Single());
				}

				//================

				if (nodes.Count == 0)
				{
					return Enumerable.Empty<PartialPath>();
				}

				//================
				//Keep only leaves whose path to the root lies within the requested path

				var leaves = nodes
					.OfType<TreeLeaf>()
					.Select(leaf => new
					{
						Leaf = leaf,
						NodesToRoot = leaf.GetNodesToRoot().Select(x => x.Cell).ToArray()
					})
					.Where(leafPath =>
						leafPath.Leaf.Cell.Equals(EmptySetKey) ||
						leafPath.NodesToRoot.All(x => path.Contains(x))
					)
					.Select(leafPath => new
						{
							leafPath.Leaf,
							locatedPathPieces = path.Where(x => leafPath.NodesToRoot.Contains(x)).ToArray()
						}
					)
					.ToArray();

				//================

				if (leaves.Length == 0)
				{
					return Enumerable.Empty<PartialPath>();
				}

				// One PartialPath is made per stored index, so duplicate sets give several. The
				// located labels keep the request's order.
				return leaves.SelectMany(leafPath => leafPath.Leaf.Indexes.Select(index => new PartialPath(index, leafPath.locatedPathPieces))).ToArray();
			}

			#region Utitlity Class
			/// <summary>
			/// A label can sit at several places in the tree, so each label maps to every node
			/// carrying it.
			/// </summary>
			private class NodeDictionary : Dictionary<T, IList<TreeNode>>
			{
				public void Add(TreeNode node)
				{
					if (!ContainsKey(node.Cell))
					{
						Add(node.Cell, new List<TreeNode>());
					}

					this[node.Cell].Add(node);
				}
			}
			#endregion

			#region Utility Types
			/// <summary>
			/// Index is the row or column position that carried the matched set. LocatedPathItems
			/// are the requested labels lying on that set's path.
			/// </summary>
			internal class PartialPath
			{
				internal PartialPath(int index, T[] locatedPathPieces)
				{
					Index = index;
					LocatedPathItems = locatedPathPieces;
				}

				public int Index { get; }

				public T[] LocatedPathItems { get; }

				public override string ToString()
				{
					return $"{nameof(Index)}: {Index}, {nameof(LocatedPathItems)}: [{string.Join(", ", LocatedPathItems.Select(x => x.ToString()))}]";
				}
			}

			private class TreeNode
			{
				protected TreeNode(T cell, TreeNode parentNode, IDictionary<T, TreeNode> childNodes = null)
				{
					Cell = cell;
					ParentNode = parentNode;
					ChildNodes = childNodes ?? new Dictionary<T, TreeNode>();
				}

				public T Cell { get; }

				public TreeNode ParentNode { get; }

				public IDictionary<T, TreeNode> ChildNodes { get; }

				public TreeNode AddBranch(T cell, IDictionary<T, TreeNode> childNodes = null)
				{
					var newNode = new TreeNode(cell, this, childNodes);
					ChildNodes.Add(cell, newNode);

					return newNode;
				}

				public TreeNode AddLeaf(T cell, IDictionary<T, TreeNode> childNodes = null)
				{
					var newNode = new TreeLeaf(cell, this, childNodes);
					ChildNodes.Add(cell, newNode);

					return newNode;
				}
			}

			/// <summary>
			/// Marks the end of a stored set. It may still have children for longer sets sharing
			/// this prefix.
			/// </summary>
			private class TreeLeaf : TreeNode
			{
				public TreeLeaf(T cell, TreeNode parent, IDictionary<T, TreeNode> nodes = null) : base(cell, parent, nodes)
				{

				}

				public IList<int> Indexes { get; } = new List<int>();

				/// <summary>
				/// Yields this node and its ancestors up to, but not including, the root, since
				/// only the root has no parent.
				/// </summary>
				public IEnumerable<TreeNode> GetNodesToRoot()
				{
					TreeNode node = this;
					while (node.ParentNode != null)
					{
						yield return node;
						node = node.ParentNode;
					}
				}
			}

			private class TreeRoot : TreeNode
			{
				/// <summary>
				/// The root's label is never read; its null parent is what ends GetNodesToRoot.
				/// </summary>
				public TreeRoot(IDictionary<T, TreeNode> nodes = null) : base(default(T), null, nodes)
				{

				}
			}
			#endregion
		}
	}

	public static class Extensions
	{
		/// <summary>
		/// Indexes run row by row, using the column label area's width as the row length. For
		/// example, width 3 and index 7 give (1, 2).
		/// </summary>
		public static ImmutableVector GetPositionFromQuatavioIndex<T>(this IGridShape<T> gridShape, uint cellIndex)
		{
			return new ImmutableVector((int)(cellIndex % gridShape.ColumnMetaDataRectangle.Width), (int)(cellIndex / gridShape.ColumnMetaDataRectangle.Width));
		}
		public static IEnumerable<T> GetMetaDataFromQuatavioIndex<T>(this IGridShape<T> gridShape, uint cellIndex)
		{
			// The axis of each label is dropped, leaving only the labels of that cell.
			return gridShape.GetMetaData(gridShape.GetPositionFromQuatavioIndex(cellIndex)).Select(x => x.Item1);
		}
	}
}
