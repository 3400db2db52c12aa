using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// A control hosted in a task pane: it has an Id and a dock position.
    /// </summary>
    public interface IDockableControl : IDockable, IHasIdOfGuid
    {
    }
}
