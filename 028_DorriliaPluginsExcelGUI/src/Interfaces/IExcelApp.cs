using System.Collections.Generic;
using Dorrilia.CoreLib.Interfaces.Maths1d;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IExcelApp
    {
        List<string> StartingCell { get; set; }
    }
}
