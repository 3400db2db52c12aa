/*
 * Describes a rectangular block of cells between two inclusive corner cells, with the block's
 * values, derived format type, format string, writability and indent level. IsInRange tests
 * whether a position falls inside the block, and Equals compares the block member by member,
 * including its value array element by element.
 */
using Quatavio.Service.Client.BModel.DerivedFormats;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
	public class RangeProperty
	{
		public RangeProperty(Cell start, Cell end, DerivedFormat type = null, string format = null, object[,] value = null, bool writable = false, int indentLevel = 1)
		{
			RangeStart = start;
			RangeEnd = end;
			Type = type;
			Format = format;
			Value = value;
			Writable = writable;
			IndentLevel = indentLevel;
		}

		public DerivedFormat Type { get; set; }

		public Cell RangeStart { get; set; }

		public Cell RangeEnd { get; set; }

		public string Format { get; set; }

		public string Style { get; set; }

		public object[,] Value { get; set; }

		public bool Writable { get; set; }

		public int IndentLevel { get; set; }

		public bool IsInRange(int row, int column)
		{
			// Bounds are inclusive on all sides: with start (1,1) and end (3,2), cell (3,2) is
			// inside and (4,1) is not.
			return row >= RangeStart.Row && row <= RangeEnd.Row && column >= RangeStart.Column && column <= RangeEnd.Column;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RangeProperty);
		}

		public bool Equals(RangeProperty other)
		{
			if (other == null)
				return false;

			// Arrays match when they are the same reference, or both non-null with equal rank,
			// equal length in every dimension and equal elements in row-major order.
			bool valuesEqual = Value == other.Value
					|| Value != null && other.Value != null
						&& Value.Rank == other.Value.Rank
						&& Enumerable.Range(0, Value.Rank).All(dimension => Value.GetLength(dimension) == other.Value.GetLength(dimension))
						&& Enumerable.Cast<object>((System.Collections.IEnumerable)Value).SequenceEqual(Enumerable.Cast<object>((System.Collections.IEnumerable)other.Value));
			// Both corners must be non-null to match; Style takes no part in the comparison.
			if ((Type == other.Type || (Type != null && Type.Equals(other.Type)))
				&& ((RangeStart != null && RangeStart.Equals(other.RangeStart)) && (RangeEnd != null && RangeEnd.Equals(other.RangeEnd)))
				&& valuesEqual)
			{
				if ((Format == other.Format || (Format != null && Format.Equals(other.Format)))
					&& Writable == other.Writable
					&& IndentLevel == other.IndentLevel)
				{
					return true;
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
