/*
 * Gathers environment details for support: OS, Excel and CLR versions as strings, plus add-ins and
 * session ids as sequences.
 */
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISupportInfoProvider
    {
        string GetOsMajor();

        string GetOsBuild();

        string GetExcelVersion();

        string GetCLRVersion();

        IEnumerable<string> GetExcelAddIns();

        IEnumerable<string> GetSessionIds();
    }
}
