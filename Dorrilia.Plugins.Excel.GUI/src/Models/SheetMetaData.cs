/*
 * Settable model behind ISheetMetaData. It holds a sheet's numeric id, name, tab prefix and tab
 * color as a System.Drawing.Color, and the constructor assigns all four together.
 */
using System.Drawing;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Models {
  public class SheetMetaData:ISheetMetaData {
    public SheetMetaData(long sheetId, string sheetTabPrefix, System.Drawing.Color sheetTabColor, string sheetName) {
      SheetId = sheetId;
      SheetTabPrefix = sheetTabPrefix;
      SheetTabColor = sheetTabColor;
      SheetName = sheetName;
    }

    public long SheetId { get; set; }
    public string SheetTabPrefix { get; set; }
    public string SheetName { get; set; }
    public Color SheetTabColor { get; set; }

  }
}
