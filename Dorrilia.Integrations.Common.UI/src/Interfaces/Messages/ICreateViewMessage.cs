using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages
{
    /// <summary>
    /// A request for a view; the view factory picks the view by the message type. Id (a Guid) names the view.
    /// </summary>
    public interface ICreateViewMessage : IHasIdOfGuid
    {
    }
}
