/*
 * Immutable request for a task pane. It carries the title, the control and window Guids, a builder
 * that creates the control only when invoked, and an optional initializer. TaskPaneFactoryBase
 * creates a pane only when none exists for ControlGuid; otherwise it just shows the existing one.
 */
using System;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct CreateTaskPaneMessage
    {
        public CreateTaskPaneMessage(string title, Guid controlGuid, Guid windowGuid, Func<IDockableControl> controlBuilderFunc, Action<ITaskPaneProxy> taskPaneInitializer = null)
        {
            Title = title;
            ControlGuid = controlGuid;
            ControlBuilderFunc = controlBuilderFunc;
            WindowGuid = windowGuid;
            TaskPaneInitializer = taskPaneInitializer;
        }

        public string Title { get; }

        public Guid ControlGuid { get; }
        
        public Guid WindowGuid { get; }

        public Func<IDockableControl> ControlBuilderFunc { get; }

        public Action<ITaskPaneProxy> TaskPaneInitializer { get; }
    }
}
