/*
 * Immutable result that holds a success flag and a cancellation token, both set once in the
 * constructor.
 */
using System.Threading;

namespace Dorrilia.Integrations.Authentication.UI.Messages
{
    public class AuthenticationResultMessage
    {
        public AuthenticationResultMessage(bool success, CancellationToken cancellationToken)
        {
            Success = success;
            CancellationToken = cancellationToken;
        }

        public bool Success { get; }
        public CancellationToken CancellationToken { get; }
    }
}
