/*
 * Holds one process-wide reactive message queue in a settable static property, which is null until
 * assigned.
 */
using Dorrilia.CoreLib.Interfaces; 
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Models
{
    public static class MessageQueueSingleton
    {
        public static IReactiveMessageQueue Queue { get; set; }
    }
}
