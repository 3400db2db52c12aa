namespace Dorrilia.Integrations.Connection
{
    public static class DorriliaConnectionHistory
    {
       
        /// <summary>
        /// If major or minor version are different, or the versions cannot be compared, return true.
        /// else return false
        /// </summary>
        public static bool IsConnectionChanged(string versionFrom, string versionTo)
        {
            // Null input or a version without a minor part throws here and is treated as changed.
            try
            {
                string[] v1 = versionFrom.Split('.');
                string[] v2 = versionTo.Split('.');
                if (v1 == null || v2 == null) return true;
                // Parts compare as text, so "1.2.0" and "1.2.7" count as unchanged, but "1.02" and
                // "1.2" differ.
                if (v1[0] != v2[0]) return true;
                if (v1[1] != v2[1]) return true;
                return false;
            }
            catch { return true; }            
        }
    }
}
