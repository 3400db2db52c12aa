/*
 * Handle to a task pane, holding its dock position, its visibility and a slot for its hide
 * subscription.
 */
using System;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface ITaskPaneProxy : IDockable
  {
    bool IsVisible { get; set; }

    IDisposable HideSubscription { get; set; }
  }
}
