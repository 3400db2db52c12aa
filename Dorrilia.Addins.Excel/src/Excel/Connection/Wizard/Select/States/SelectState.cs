/*
 * Holds the select-wizard state: the dimension lists per axis, format and formula flags, and sheet
 * names. A new state is built from a previous state plus a changes object, and equality compares
 * every field, with lists compared pairwise in order. The dimension lists have public setters,
 * while the flags and sheets are fixed once constructed.
 */
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.States {
    public class SelectState {
        public List<Dimension> RowDimensions { get; set; }
        public List<Dimension> ColumnDimensions { get; set; }
        public List<Dimension> PageDimensions { get; set; }
        public bool Format { get; }
        public bool Formula { get; }
        public List<string> Sheets { get; }

        /// <summary>
        /// Calling new SelectState() binds here, not to the optional-parameter constructor, so
        /// Format is false and all lists are null, whereas the other constructor defaults
        /// showFormat to true.
        /// </summary>
        public SelectState() {
        }

        public SelectState(List<Dimension> rowDimensions = null, List<Dimension> columnDimensions = null,
            List<Dimension> pageDimensions = null, bool showFormat = true, bool showFormula = false, List<string> sheets = null) {
            RowDimensions = rowDimensions;
            ColumnDimensions = columnDimensions;
            PageDimensions = pageDimensions;
            Format = showFormat;
            Formula = showFormula;
            Sheets = sheets;
        }

        /// <summary>
        /// Each field is looked up in changes by name through StateChanges.Pick, which is given the
        /// previous state's value. The flags use the keys "showFormat" and "showFormula", not
        /// Format and Formula, so a changes object must use those keys. previous must be non-null
        /// because its properties are read.
        /// </summary>
        public SelectState(SelectState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(RowDimensions), previous.RowDimensions),
            StateChanges.Pick(changes, nameof(ColumnDimensions), previous.ColumnDimensions),
            StateChanges.Pick(changes, nameof(PageDimensions), previous.PageDimensions),
            StateChanges.Pick(changes, "showFormat", previous.Format),
            StateChanges.Pick(changes, "showFormula", previous.Formula),
            StateChanges.Pick(changes, nameof(Sheets), previous.Sheets)) {
        }

        public override bool Equals(object obj) {
            return Equals(obj as SelectState);
        }

        public bool Equals(SelectState other) {
            if (other == null) {
                return false;
            }

            // Each list is equal when both sides are the same instance or both are null; when only
            // one side is null it fails the check, and otherwise elements must match in order.
            // Format, Formula and Sheets must match as well.
            return (RowDimensions == other.RowDimensions || (RowDimensions != null && other.RowDimensions != null &&
                                                             RowDimensions.Select(x => x)
                                                                 .SequenceEqual(other.RowDimensions.Select(x => x))))
                   &&
                   (ColumnDimensions == other.ColumnDimensions || (ColumnDimensions != null && other.ColumnDimensions != null &&
                                                                   ColumnDimensions.Select(x => x)
                                                                       .SequenceEqual(other.ColumnDimensions.Select(x =>
                                                                           x))))
                   && (PageDimensions == other.PageDimensions || (PageDimensions != null && other.PageDimensions != null &&
                                                                  PageDimensions.Select(x => x)
                                                                      .SequenceEqual(other.PageDimensions.Select(
                                                                          x => x))))
                   && (Format == other.Format)
                   && (Formula == other.Formula)
                   && (Sheets == other.Sheets || (Sheets != null && other.Sheets != null &&
                                                  Sheets.SequenceEqual(other.Sheets)));
        }


        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
