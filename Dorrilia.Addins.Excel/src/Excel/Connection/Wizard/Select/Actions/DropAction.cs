/*
 * Defines the select-wizard action for dropping a dimension from a source area into a destination
 * area at an insert position. Equality requires the source, destination, dimension and index to
 * match.
 */
namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions {
    public class DropAction : ISelectAction {
        public string Source { get; }
        public string Dest { get; }
        public string Dimension { get; }
        public int InsertIdx { get; }

        public DropAction(string source, string dest, string dimension, int insertIdx) {
            Source = source;
            Dest = dest;
            Dimension = dimension;
            InsertIdx = insertIdx;
        }

        public override bool Equals(object obj) {
            return Equals(obj as DropAction);
        }

        public bool Equals(DropAction other) {
            if (other == null) {
                return false;
            }

            if (Source == other.Source || (Source != null && Source.Equals(other.Source))) {
                if (Dest == other.Dest || (Dest != null && Dest.Equals(other.Dest))) {
                    if (Dimension == other.Dimension || (Dimension != null && Dimension.Equals(other.Dimension))) {
                        // Reached only when the three strings match. If the indices differ, Equals
                        // on two unequal ints returns false, so indices 2 and 3 make the drops
                        // unequal.
                        if (InsertIdx != other.InsertIdx)
                            return InsertIdx.Equals(other.InsertIdx);
                        return true;
                    }
                }
            }

            return false;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
