/*
 * Creates Excel task panes once per key and keeps their visibility in step with the application
 * message queue. CreateTaskPane gets a pane hosting CustomTaskPaneWpfHost from the factory proxy,
 * puts the control into it, initializes it, hooks Excel's dock and visibility events, and stores
 * it in Panes. Visibility changes from creation or from Excel go through VisibilityChanged, which
 * the constructor forwards as TaskPaneVisibilityChangedMessage. CloseTaskPane publishes its hidden
 * state directly.
 */
using Dorrilia.Plugins.Excel.GUI.Models;
using System;
using System.Reactive.Concurrency;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Common.UI.Models.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Extenders;
using Dorrilia.Plugins.Excel.GUI.Utils;
using ExcelDna.Integration.CustomUI;

namespace Dorrilia.Plugins.Excel.GUI;

public class ExcelTaskPaneFactory : TaskPaneFactoryBase
{
    private readonly ITaskPaneFactoryProxy _taskPaneFactoryProxy;

    public ExcelTaskPaneFactory(ITaskPaneFactoryProxy taskPaneFactoryProxy, 
        IReactiveMessageQueue messageQueue, 
        IScheduler scheduler) : base(messageQueue, scheduler)
    {
        _taskPaneFactoryProxy = taskPaneFactoryProxy ?? throw new ArgumentNullException(nameof(taskPaneFactoryProxy));
        // Turns each (id, visible) tuple pushed into VisibilityChanged into a message on the
        // queue.
        VisibilityChanged.Subscribe(o =>
        {
            MessageQueue.Publish(new TaskPaneVisibilityChangedMessage(o.Item1, o.Item2));
        });
    }

    public override void CreateTaskPane<TUserControl>(string title, Guid guid, Guid windowGuid, Func<TUserControl> controlFactory, Action<ITaskPaneProxy> taskPaneInitializer = null)
    {
        // GetOrAdd is keyed by guid, so a repeated call with a known guid returns without building
        // a second pane or calling controlFactory.
        Panes.GetOrAdd(guid, g =>
        {
            // Use the underlying type from the proxy to add the content
            var pane = _taskPaneFactoryProxy.CreateTaskPane(typeof(CustomTaskPaneWpfHost), title, windowGuid);
            if (pane is ExcelCustomTaskPaneProxy proxy)
            {
                proxy.CustomTaskPane.GetContentControl<CustomTaskPaneWpfHost>()?.AddChild((IDockableControl)controlFactory());

                //Excel require visible pane to be set in an event hander of the selection change => do this
                (taskPaneInitializer ?? DefaultTaskPaneInitializer)(proxy);
                // The handlers are attached after the initializer runs, so the dock and visibility
                // changes it makes do not reach them; the OnNext below reports the resulting state
                // instead.
                proxy.CustomTaskPane.DockPositionStateChange += TaskPaneOnDockPositionStateChange;
                proxy.CustomTaskPane.VisibleStateChange += TaskPaneOnVisibleStateChange;

                VisibilityChanged.OnNext(new ValueTuple<Guid, bool>(guid, proxy.IsVisible));

                return proxy;
            }
            else return pane;
        });
    }

    private void TaskPaneOnVisibleStateChange(CustomTaskPane pane)
    {
        // The id published comes from the hosted control, not from the Panes key.
        if (pane.TryGetUserControl(out IDockableControl control))
            VisibilityChanged.OnNext(new(control.Id, pane.Visible));
    }

    internal void TaskPaneOnDockPositionStateChange(CustomTaskPane pane)
    {
        if (pane.TryGetUserControl(out IDockable control))
            control.DockPosition = DockPositionHelper.GetDockPosition(pane.DockPosition);
    }

    public override void CloseTaskPane(Guid key)
    {
        // An unknown key does nothing; a removed entry that is not an Excel proxy is dropped from
        // Panes without deleting a pane or publishing.
        if (Panes.TryRemove(key, out var pane) && pane is ExcelCustomTaskPaneProxy proxy)
        {
            proxy.CustomTaskPane.Delete();
            MessageQueue.Publish(new TaskPaneVisibilityChangedMessage(key, false));
        }
            
    }

    /// <summary>
    /// Sizes the pane 450 wide, docks it on the right and shows it; proxies that are not Excel
    /// proxies are left unchanged.
    /// </summary>
    internal static void DefaultTaskPaneInitializer(ITaskPaneProxy pane)
    {
        if (pane is not ExcelCustomTaskPaneProxy proxy) return;
        proxy.CustomTaskPane.Width = 450;
        proxy.CustomTaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
        proxy.CustomTaskPane.Visible = true;
    }
}
