/*
 * Holds a settable StartingCell as a list of strings.
 */
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IExcelApp
    {
        List<string> StartingCell { get; set; }
    }
}
