/*
 * Carries no data; receivers tell it from the show message by type alone.
 */
using Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses;

namespace Dorrilia.Plugins.Excel.GUI.Messages {
  public class HideCellValueChangesViewMessage:CellValueChangesViewMessageBase {
    public HideCellValueChangesViewMessage() {
    }
  }
}
