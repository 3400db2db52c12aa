/*
 * Event callback that passes the sender and whether a refresh is now needed.
 */
namespace Dorrilia.Integrations.Connection
{
    public delegate void NeedsRefreshStateChangedEventHandler(object sender, bool needsRefresh);
}
