/*
 * Adapts an Excel-DNA CustomTaskPane to ITaskPaneProxy and IDockable by translating dock positions
 * between the two enum types and passing visibility straight through to the pane.
 */
using System;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Utils;
using ExcelDna.Integration.CustomUI;

namespace Dorrilia.Plugins.Excel.GUI;

public class ExcelCustomTaskPaneProxy : ITaskPaneProxy, IDockable
{
    public ExcelCustomTaskPaneProxy(CustomTaskPane customTaskPane)
    {
        CustomTaskPane = customTaskPane;
    }

    public CustomTaskPane CustomTaskPane {get;}
    public DockPosition? DockPosition
    {
        get => CustomTaskPane.DockPosition.GetDockPosition();
        // A null value is ignored, so assigning null leaves the pane docked where it already is.
        set
        {
            if(value.HasValue)
                CustomTaskPane.DockPosition = value.Value.GetDockPosition();
        }
    }

    public bool IsVisible
    {
        get => CustomTaskPane.Visible;
        set => CustomTaskPane.Visible = value;
    }

    public IDisposable HideSubscription { get; set; }
}
