/*
 * Office ribbon extension that supplies custom UI XML for each ribbon id and the visibility of the
 * advanced menu.
 */
using Microsoft.Office.Core;

namespace Dorrilia.Office.AddIn.Shared
{
    public interface IDorriliaRibbon : IRibbonExtensibility
    {
        bool GetAdvancedMenuVisibility(IRibbonControl control);

        string GetCustomUI(string RibbonID);
    }
}
