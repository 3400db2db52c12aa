/*
 * Holds the drag flag for the select step's UI in a public mutable field and compares states by
 * that flag.
 */
namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.States {
    public class SelectUiState {
        public bool IsDragged;

        public SelectUiState() { }
        public SelectUiState(bool isDragged = false) {
            IsDragged = isDragged;
        }

        public override bool Equals(object obj) {
            return Equals(obj as SelectUiState);
        }

        public bool Equals(SelectUiState other) {
            // A null other gives null != bool, which is true, so it returns false. Otherwise the
            // result is true exactly when the flags match.
            if (other?.IsDragged != IsDragged) {
                return false;
            }

            return true;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
