/*
 * Records session id strings and returns them as an enumerable.
 */
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISessionManager
    {
        IEnumerable<string> GetSessionIds();
        void AddSessionId(string sessionId);
    }
}
