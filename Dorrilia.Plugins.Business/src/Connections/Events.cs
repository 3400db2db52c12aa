/*
 * Declares delegates for data-change and refresh-state notifications; the second also carries the
 * new refresh flag.
 */
namespace Dorrilia.Plugins.Business.Connections
{
    public delegate void DataChangedEventHandler(object sender);

    public delegate void NeedsRefreshStateChangedEventHandler(object sender, bool needsRefresh);
}
