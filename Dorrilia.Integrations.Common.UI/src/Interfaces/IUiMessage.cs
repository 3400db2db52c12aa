/*
 * A user-facing message text paired with its UiMessageType.
 */
using Dorrilia.Integrations.Common.UI.Enumerations;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface IUiMessage
  {
    UiMessageType Type { get; }

    string Message { get; }
  }
}
