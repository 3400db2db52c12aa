using System.Globalization;
using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.ExcelDna_NonEnglish;
using ExcelDna.Integration;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>The kernel as Dorrilia.Plugins.Excel.GUI's Module builds it on a German Windows.</summary>
    public class GermanKernelFixture : KernelFixture
    {
        public GermanKernelFixture() : base("", "de-DE") { }
    }

    [Collection("excel")]
    public class NonEnglishJobTests : IClassFixture<GermanKernelFixture>
    {
        private readonly GermanKernelFixture _fixture;

        public NonEnglishJobTests(GermanKernelFixture fixture) => _fixture = fixture;

        /// <summary>Non-English Excel: Module's ctor takes NonEnglishExcelConnection, which reads and writes formulas cell by cell;
        /// a connection made while Excel reports German writes the server's numbers and its header formulas.</summary>
        [Fact]
        public async Task NewConnectionWorksInAGermanExcel()
        {
            var excel = (ApplicationClass)ExcelDnaUtil.Application;
            var culture = CultureInfo.CurrentCulture;
            excel.LanguageSettings.LanguageID[MsoAppLanguageID.msoLanguageIDUI] = 1031;
            excel.DecimalSeparator = ",";
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.IsType<NonEnglishExcelConnection>(_fixture.Kernel.Get<IExcelConnection>());
                var (sheet, _) = await CreateConnection(_fixture.Kernel, "Mar 24");
                Assert.Equal("=CHOOSE(2, \"103000000001\", \"Units\")", ((Worksheet)excel.ActiveWorkbook.Sheets[sheet.Name]).Cells[1, 2].Formula); // written cell by cell
                Assert.Equal(150.0, JobSteps.Cell(sheet, 3, 2)); // Units, North, Mar 24
                Assert.Equal(1500.0, JobSteps.Cell(sheet, 3, 4)); // Revenue = 150 * 10.0
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                excel.DecimalSeparator = ".";
                excel.LanguageSettings.LanguageID[MsoAppLanguageID.msoLanguageIDUI] = 1033;
            }
        }
    }
}
