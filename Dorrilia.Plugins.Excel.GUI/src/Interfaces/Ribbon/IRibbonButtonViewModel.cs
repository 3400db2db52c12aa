using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    /// <summary>
    /// Ribbon control that can be clicked: label, tips, icons, state and the command run by OnAction.
    /// </summary>
    public interface IRibbonButtonViewModel : IRibbonControl, IHasLabel, IHasScreenTip, IHasSuperTip, IHasCommand, IHasIcons, IHasIsEnabled, IHasIsVisible
    {
    }
}
