/*
 * Describes one cell's value, writability, format string and line-item format type, with value
 * equality over all four properties and a hash code built from the same four.
 */
using Quatavio.Service.Client.BModel;

using System;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
	public class CellProperty
	{
		public object Value { get; set; }
		public bool Writable { get; set; }
		public string Format { get; set; }
		public LineItemFormat Type { get; set; }

		public CellProperty(object value = null, bool writable = default, string format = null, LineItemFormat type = null)
		{
			Value = value;
			Writable = writable;
			Format = format;
			Type = type;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CellProperty);
		}

		public bool Equals(CellProperty other)
		{
			if (other == null)
				return false;

			// Each reference member matches when both are the same reference, including both null,
			// or when the left one's Equals accepts the right; boxed values such as numbers
			// therefore compare by content.
			if (((Value == other.Value) || (Value != null && Value.Equals(other.Value)))
				&& (Writable == other.Writable)
				&& ((Format == other.Format) || (Format != null && Format.Equals(other.Format)))
				&& ((Type == other.Type) || (Type != null && Type.Equals(other.Type))))
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Seed 17 and multiplier 23 fold the four members into one hash, and null members
				// contribute 0.
				int hash = 17;
				hash = hash * 23 + (Value?.GetHashCode() ?? 0);
				hash = hash * 23 + Writable.GetHashCode();
				hash = hash * 23 + (Format?.GetHashCode() ?? 0);
				hash = hash * 23 + (Type?.GetHashCode() ?? 0);
				return hash;
			}
		}
	}
}
