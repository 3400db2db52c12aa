/*
 * Turns an IRibbonMessage into the string it returns.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon
{
    public interface IRibbonMessageFactory
    {
        String Create(IRibbonMessage message);
    }
}
