/*
 * Message carrying one flag that says whether authentication should be kept alive.
 */
namespace Dorrilia.Plugins.Business.Messages
{
    public struct KeepAuthenticatedMessage
    {
        public KeepAuthenticatedMessage(bool keepAlive)
        {
            KeepAlive = keepAlive;
        }
        public bool KeepAlive { get; }
    }
}
