/*
 * Event signatures: one reports changed data, the other a new needs-refresh flag.
 */
namespace Dorrilia.Plugins.Business
{
    public delegate void DataChangedEventHandler (object sender);

    public delegate void NeedsRefreshStateChangedEventHandler (object sender, bool needsRefresh);
}
