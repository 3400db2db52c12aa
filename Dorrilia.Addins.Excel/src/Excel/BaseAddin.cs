/*
 * Provides a class-level log4net logger and a display-name lookup that returns the same fixed
 * string for any id.
 */
using System.Reflection;
using ExcelDna.Integration.Rtd;
using log4net;

namespace Dorrilia.Addins.Excel
{
    public static class BaseAddin
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string DorriliaMbrDisplayName(string id)
        {
            return "TODO";
        }
    }
}
