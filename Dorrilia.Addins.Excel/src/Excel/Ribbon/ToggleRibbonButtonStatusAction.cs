using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Ribbon
{
    /// <summary>
    /// Turns the ribbon's buttons on or off (off while an import runs).
    /// </summary>
    public class ToggleRibbonButtonStatusAction : IAction
    {
        public ToggleRibbonButtonStatusAction(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; }
    }
}
