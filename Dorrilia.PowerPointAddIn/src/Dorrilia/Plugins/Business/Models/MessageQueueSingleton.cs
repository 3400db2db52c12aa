/*
 * Holds the process-wide message queue, assigned by SingletonsProvider's constructor.
 */
using Dorrilia.CoreLib.Interfaces;

namespace Dorrilia.Plugins.Business.Models
{
    public static class MessageQueueSingleton
    {
        public static IReactiveMessageQueue Queue { get; set; }
    }
}
