/*
 * Reports host details for the Excel integration: the path comes from the injected Excel
 * application proxy, and the host type is a constant.
 */
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Enumerations;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Excel.Classes
{
    internal class ExcelApplicationHostInformationProvider : ApplicationHostInformationProviderBase
    {
        private readonly IExcelApplicationProxy _excelApplicationProxy;

        public ExcelApplicationHostInformationProvider(IExcelApplicationProxy excelApplicationProxy)
        {
            _excelApplicationProxy = excelApplicationProxy;
        }

        public override string GetPath()
        {
            return _excelApplicationProxy.GetPath();
        }

        public override ApplicationHostType GetHostType()
        {
            // A fixed Unknown value is returned; the proxy is not consulted for the host type.
            return ApplicationHostType.Unknown;
        }
    }
}
