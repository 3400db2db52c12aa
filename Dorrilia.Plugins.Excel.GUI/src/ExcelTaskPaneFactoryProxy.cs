/*
 * Builds an Excel custom task pane with the given content type and title in the window that
 * GetWindow returns for windowGuid, and wraps it in an ExcelCustomTaskPaneProxy.
 */
using System;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using ExcelDna.Integration.CustomUI;

namespace Dorrilia.Plugins.Excel.GUI;

public partial class ExcelTaskPaneFactoryProxy : ITaskPaneFactoryProxy
{
    private readonly IWindowTracker _windowTracker;

    public ExcelTaskPaneFactoryProxy(IWindowTracker windowTracker)
    {
        _windowTracker = windowTracker;
    }

    public ITaskPaneProxy CreateTaskPane(Type type, string title, Guid windowGuid)
    {
        return new ExcelCustomTaskPaneProxy(CustomTaskPaneFactory.CreateCustomTaskPane(type, title, GetWindow(windowGuid)));
    }
}
