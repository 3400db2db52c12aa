/*
 * Holds a connection's display settings: sheets, ranges, the current sheet's page members, and
 * flags for formatting and formulas. Instances are built with defaults or derived from a previous
 * state plus a changes object, and Equals compares every field, with lists compared in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.States
{
	public class DisplayState
	{
		/// <summary>
		/// Formatting starts on, formulas off, and CurrentSheetPageMembers null; a bare new
		/// DisplayState() binds here rather than to the optional-parameter overload.
		/// </summary>
		public DisplayState()
		{
			Sheets = new List<string>();
			Ranges = new List<string>();
			Format = true;
			Formula = false;
		}

		public DisplayState(
			List<string> sheets = null,
			List<string> ranges = null,
			string currentSheetPageMembers = null,
			bool format = true,
			bool formula = false
		)
		{
			// Null arguments become empty lists, so Sheets and Ranges start non-null.
			Sheets = sheets ?? new List<string>();
			Ranges = ranges ?? new List<string>();
			CurrentSheetPageMembers = currentSheetPageMembers;
			Format = format;
			Formula = formula;
		}

		/// <summary>
		/// previous must be non-null; each property goes through StateChanges.Pick, keyed by its
		/// own name, with previous's value also passed.
		/// </summary>
		public DisplayState(DisplayState previous, object changes)
		{
			Sheets = StateChanges.Pick(changes, nameof(Sheets), previous.Sheets);
			Ranges = StateChanges.Pick(changes, nameof(Ranges), previous.Ranges);
			CurrentSheetPageMembers = StateChanges.Pick(changes, nameof(CurrentSheetPageMembers), previous.CurrentSheetPageMembers);
			Format = StateChanges.Pick(changes, nameof(Format), previous.Format);
			Formula = StateChanges.Pick(changes, nameof(Formula), previous.Formula);
		}

		public List<string> Sheets { get; private set; }
		public List<string> Ranges { get; set; }
		public bool? Format { get; set; }
		public bool? Formula { get; set; }
		public string CurrentSheetPageMembers { get; set; }

		public bool Equals(DisplayState other)
		{
			if (other == null)
			{
				return false;
			}

			// Lists match by reference or by the same elements in the same order, so ["A","B"]
			// differs from ["B","A"].
			if (
				Sheets == other.Sheets ||
				Sheets != null && Sheets.SequenceEqual(other.Sheets))
			{
				if (Ranges == other.Ranges ||
					Ranges != null && other.Ranges != null && Ranges.SequenceEqual(other.Ranges))
				{
					if (CurrentSheetPageMembers == other.CurrentSheetPageMembers ||
						CurrentSheetPageMembers != null && other.CurrentSheetPageMembers != null &&
						CurrentSheetPageMembers.SequenceEqual(other.CurrentSheetPageMembers))
					{
						if (
							(Format == other.Format) ||
							(Format != null && Format.Equals(other.Format)))
						{
							if (
								(Formula == other.Formula) ||
								(Formula != null && Formula.Equals(other.Formula)))
							{
								return true;
							}
						}
					}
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
