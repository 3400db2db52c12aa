/*
 * Creates task panes that host a dockable control built by a supplied factory. Each pane is later
 * shown, hidden, closed or queried by a Guid key, and visibility changes are pushed as
 * key-and-flag pairs.
 */
using System;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface ITaskPaneFactory
  {
    void
      CreateTaskPane<TUserControl>(
        string title,
        Guid controlGuid,
        Guid windowGuid,
        Func<TUserControl> controlFactory,
        Action<ITaskPaneProxy> taskPaneInitializer = null
      ) where TUserControl : IDockableControl;

    void ShowTaskPane(Guid key);
    void HideTaskPane(Guid key);
    void CloseTaskPane(Guid key);
    bool? GetTaskPaneVisibility(Guid key);

    ISubject<(Guid, bool)> VisibilityChanged { get; }
  }
}
