using Dorrilia.Integrations.Common.UI.Interfaces.Messages;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  ///   Provides a minimal interface for turning a message
  ///   into a view object based on conventions in the caller's
  ///   environment.
  /// </summary>
  /// <remarks>
  ///   In Dorrilia's MVVM architecture and implementation, the main purpose of a view
  ///   is to display certain bits of the view to view model as GUI elements in a design-time
  ///   without relying too heavily on the conc rete implementation of anything else.  By
  ///   delegating this task to an <see cref="IViewFactory" />, the factory implementation can
  ///   take any convention from its execution environment that is necessary to build the view.
  ///   This idiom allows for unit tests to instantiate views without executing the mainline
  ///   GUI code as  well as separating the concern of building view elements from the task of building
  ///   view models.  Whether the factory and interface are necessary is a debatable subject,
  ///   however this approach has worked to keep our code testable
  /// </remarks>
  public interface IViewFactory
  {
    /// <summary>
    ///   Constructs a view based on a <see cref="ICreateViewMessage" /> message
    /// </summary>
    /// <param name="message">The view creation message populated with necessary construction detail</param>
    void CreateView(ICreateViewMessage message);
  }
}
