/*
 * Immutable logout result that the logout dialog factory publishes with its dialog's token; a
 * failed result makes an error dialog appear.
 */
using System.Threading;

namespace Dorrilia.Integrations.Authentication.UI.Messages
{
    public class LogoutResultMessage
    {
        public LogoutResultMessage(bool success, CancellationToken cancellationToken)
        {
            Success = success;
            CancellationToken = cancellationToken;
        }

        public bool Success { get; }
        public CancellationToken CancellationToken { get; }
    }
}
