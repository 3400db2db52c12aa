#region usings

using System;
using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Spreadsheet.Interfaces;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    /// <summary>
    /// Reads the workbook version from the document properties.
    /// </summary>
    public interface IWorkbookVersionDetector
    {
        /// <summary>
        /// Returns the <see cref="Version"/> of the connected workbook.
        /// <para>
        /// The version is determined by the document properties.  If version cannot be detected
        /// then the <see cref="Version.Major"/> is set to zero.
        /// </para>
        /// </summary>
        Task<ResultWrapper<Version>> TryGetVersionAsync(IWorkbookProxy workbookProxy);
    }
}
