/*
 * View model exposing a conflict summary text; equality compares the summaries by string value.
 */
using System;

namespace Dorrilia.Addins.Excel.Import.Conflict
{
	public class ConflictViewModel
	{
		public string Summary { get; }

		public ConflictViewModel(string summary)
		{
			this.Summary = summary;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ConflictViewModel);
		}

		public bool Equals(ConflictViewModel other)
		{
			// String == compares content ordinally, so separate instances with identical text
			// match.
			return this.Summary == other?.Summary;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
