using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using ExcelDna.Integration;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    /// <summary>
    /// Facts about the user's machine for the about dialog and support e-mails. The session manager is
    /// resolved on use (it is the AppController, built after this provider).
    /// </summary>
    public class SupportInfoProvider : ISupportInfoProvider
    {
        private readonly Func<ISessionManager> _sessionManager;

        public SupportInfoProvider(Func<ISessionManager> sessionManager)
        {
            _sessionManager = sessionManager;
        }

        public string GetOsMajor() => $"{Environment.OSVersion.Platform} {Environment.OSVersion.Version.Major}.{Environment.OSVersion.Version.Minor}";

        public string GetOsBuild() => Environment.OSVersion.Version.Build.ToString();

        public string GetExcelVersion() => (string)((dynamic)ExcelDnaUtil.Application).Version;

        public string GetCLRVersion() => Environment.Version.ToString();

        /// <summary>
        /// Names of the Excel add-ins that are open.
        /// </summary>
        public IEnumerable<string> GetExcelAddIns()
        {
            var names = new List<string>();
            foreach (dynamic addIn in ((dynamic)ExcelDnaUtil.Application).AddIns)
            {
                if (addIn.IsOpen)
                {
                    names.Add((string)addIn.Name);
                }
            }

            return names;
        }

        public IEnumerable<string> GetSessionIds() => _sessionManager().GetSessionIds().ToList();
    }
}
