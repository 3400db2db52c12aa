/*
 * Keeps session ids as they are added and lists the ones held.
 */
using System.Collections.Generic;

namespace Dorrilia.Authentication.Interfaces
{
    public interface ISessionManager
    {
        IEnumerable<string> GetSessionIds();
        void AddSessionId(string sessionId);
    }
}
