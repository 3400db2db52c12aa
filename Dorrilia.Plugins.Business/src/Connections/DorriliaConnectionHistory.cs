/*
 * Decides whether moving between two dotted version strings counts as a connection change, and
 * records one such move with its time.
 */
using System;

namespace Dorrilia.Plugins.Business.Connections
{
    public static class DorriliaConnectionHistory
    {

        public static bool IsConnectionChanged(string versionFrom, string versionTo)
        {
            // True when the major or minor parts differ as strings (so "1" and "01" differ); later
            // parts are ignored, so "1.2.3" to "1.2.9" is false. Any exception, such as a null
            // string or a missing minor part, also gives true.
            try
            {
                var vA = versionFrom.Split('.');
                var vB = versionTo.Split('.');

                if (vA == null || vB == null) return true;

                //compare major
                if (vA[0] != vB[0])
                    return true;

                //compare minor
                if (vA[1] != vB[1])
                    return true;
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// Values are set only by the constructor and exposed read-only.
    /// </summary>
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
        public DateTime TimeOfEntry { get { return _timeOfEntry; } }
        public string VersionFrom { get { return _versionFrom; } }
        public string VersionTo { get { return _versionTo; } }
    }
}
