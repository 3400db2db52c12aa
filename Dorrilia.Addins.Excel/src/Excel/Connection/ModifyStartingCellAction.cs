using System.Collections.Generic;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection
{
    /// <summary>
    /// The selected connection's grid now starts at another cell (a row or column was added before it).
    /// </summary>
    public class ModifyStartingCellAction : IAction
    {
        public ModifyStartingCellAction(List<string> startingCell)
        {
            StartingCell = startingCell;
        }

        public List<string> StartingCell { get; }
    }
}
