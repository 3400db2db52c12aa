/*
 * Registers the Excel integration's services with a Ninject kernel and offers a helper that
 * disposes the shared Excel application proxy resolved from that kernel.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Spreadsheet.Excel.Classes;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Ninject;
using Ninject.Modules;
using IWindowTracker = Dorrilia.Spreadsheet.Excel.Interfaces.IWindowTracker;

namespace Dorrilia.Spreadsheet.Excel
{
    public class ExcelModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IWindowTracker>().To<WindowTracker>().InSingletonScope();
            // No scope is given, so each resolution builds a new repository instance.
            Bind<IWorkbookPropertyRepository<object>>().To<WorkbookPropertyRepository>();
            Bind<IWorksheetPropertyRepository<object>>().To<WorksheetPropertyRepository>();
            // One singleton instance serves all three interfaces, so workbook and worksheet
            // providers share the same application proxy that TryDisposeSingletons disposes.
            Bind<IExcelApplicationProxy, IWorkbookProvider, IWorksheetProvider>().To<ExcelApplicationProxy>().InSingletonScope();
            Bind<IWorksheetProxyRepository, IWorksheetProxyProvider, IWorksheetTracker>().To<WorksheetProxyRepository>().InSingletonScope();
            Bind<IWorkbookProxyRepository, IWorkbookProxyProvider, IWorkbookTracker>().To<WorkbookProxyRepository>().InSingletonScope();
            Bind<IApplicationHostInformationProvider>().To<ExcelApplicationHostInformationProvider>();
        }

        public static void TryDisposeSingletons(IKernel kernel)
        {
            // Because the proxy is bound in singleton scope, this resolves the same instance the
            // other consumers of the kernel hold.
            var excelApplicationProxy = kernel.Get<IExcelApplicationProxy>();
            excelApplicationProxy?.Dispose();
        }
    }
}
