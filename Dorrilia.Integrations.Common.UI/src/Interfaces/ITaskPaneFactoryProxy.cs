/*
 * Creates a task pane proxy for a control type, title and window id.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface ITaskPaneFactoryProxy
  {
    ITaskPaneProxy CreateTaskPane(
      Type type,
      string title,
      Guid windowId
    );
  }
}
