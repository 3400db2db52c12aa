/*
 * Identity and tab appearance of a worksheet: its numeric id, tab prefix, name and tab colour.
 */
using System.Drawing;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISheetMetaData
    {
        long SheetId { get; set; }
        string SheetTabPrefix { get; set; }
        string SheetName { get; set; }
        Color SheetTabColor { get; set; }
    }
}
