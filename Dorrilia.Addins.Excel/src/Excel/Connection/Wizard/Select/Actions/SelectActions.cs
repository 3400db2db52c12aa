/*
 * Factory methods that each return a new select-wizard action. Drop passes its arguments straight
 * to DropAction, where dimensionId becomes Dimension. ChangeSheetModeAction implements IAction
 * directly rather than ISelectAction.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions {
    public class ChangeSheetModeAction : IAction {
    }

    public static class SelectActions {
       
        public static ChangeSheetModeAction ChangeSheetMode() {
            return new ChangeSheetModeAction();
        }

        public static StartDragAction StartDrag() {
            return new StartDragAction();
        }

        public static DropAction Drop(string source, string dest, string dimensionId, int insertIdx) {
            return new DropAction(source, dest, dimensionId, insertIdx);
        }

        public static DropUiAction DropUi() {
            return new DropUiAction();
        }
    }
}
