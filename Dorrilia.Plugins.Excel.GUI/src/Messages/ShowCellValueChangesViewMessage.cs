/*
 * Carries no data; receivers tell it from the hide message by type alone.
 */
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages {
  public class ShowCellValueChangesViewMessage:CellValueChangesViewMessageBase {
    public ShowCellValueChangesViewMessage() {
    }
  }
}
