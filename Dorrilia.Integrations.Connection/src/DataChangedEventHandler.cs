/*
 * Event callback signature that carries only the sender and no change details.
 */
namespace Dorrilia.Integrations.Connection
{
    public delegate void DataChangedEventHandler(object sender);
}
