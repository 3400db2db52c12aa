/*
 * A labelled ribbon group whose visibility the view model reports.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IRibbonGroup : IRibbonControl, IHasLabel, IHasIsVisible
    {
    }
}
