/*
 * Records one version change: when it was logged and the version strings before and after. All
 * three values are set once by the constructor and exposed only through read-only properties.
 */
using System;

namespace Dorrilia.Integrations.Connection
{
    public class ConnectionHistoryEntry
    {
        private DateTime _timeOfEntry;
        private string _versionFrom;
        private string _versionTo;

        public ConnectionHistoryEntry(DateTime TimeOfEntry, string versionFrom, string versionTo)
        {
            _timeOfEntry = TimeOfEntry;
            _versionFrom = versionFrom;
            _versionTo = versionTo;
        }

        public DateTime TimeOfEntry => _timeOfEntry;

        public string VersionFrom => _versionFrom;

        public string VersionTo => _versionTo;
    }
}
