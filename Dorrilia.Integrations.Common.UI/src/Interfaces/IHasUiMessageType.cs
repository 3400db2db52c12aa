/*
 * Reports which UiMessageType an item displays, as dialog view models do.
 */
using Dorrilia.Integrations.Common.UI.Enumerations;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IHasUiMessageType
    {
        UiMessageType MessageType { get; }
    }
}
