using System.Runtime.CompilerServices;
using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Integrations.Connection
{
    internal static class LoggingExtensions
    {
        /// <summary>
        /// Logs an error through the object's own proxy, prefixed with the calling member's name.
        /// </summary>
        internal static void Error(this IHasLoggingProxy source, string message, [CallerMemberName] string memberName = "")
        {
            source.LoggingProxy?.Error($"{source.GetType().Name}.{memberName}: {message}");
        }
    }
}
