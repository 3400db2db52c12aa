/*
 * Registers the Excel add-in GUI's services with a Ninject kernel. The constructor picks one Excel
 * connection object, and Load later binds it as a constant. Load maps interfaces to
 * implementations; bindings in singleton scope give one shared instance per kernel, and the rest
 * create a new instance on each request. It also builds a cell factory, registers its parsers, and
 * hands its two creation methods to CellRepository as delegates. The only ordering need inside
 * Load is that the installer INI binding comes before the AIU binding, because that line resolves
 * the INI service while Load is still running.
 */
using System;
using System.Globalization;
using System.Reactive.Subjects;
using ExcelDna.Integration.CustomUI;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Core.WPF.UI.Models;
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.UI;
using Dorrilia.Integrations.Common.UI.Factories;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Models;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Classes;
using Dorrilia.Integrations.Connection.Persistence;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Factories;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.Utils.Email;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.ExcelDna;
using Dorrilia.Spreadsheet.Excel.ExcelDna_NonEnglish;
using Dorrilia.Spreadsheet.Excel.Repository;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Newtonsoft.Json;
using Ninject;
using Ninject.Extensions.Factory;
using Ninject.Modules;

namespace Dorrilia.Plugins.Excel.GUI.Modules
{
   using Newtonsoft.Json.Serialization;

    public class Module : NinjectModule
    {
        /// <summary>
        /// Set once in the constructor and bound with ToConstant, so every consumer of
        /// IExcelConnection gets this same object.
        /// </summary>
        private readonly IExcelConnection _excelConnection;
        /// <summary>
        /// Static, so the settings built on first access are shared by every Module instance, not
        /// just this one.
        /// </summary>
        private static JsonSerializerSettings _jsonSettings;

        /// <summary>
        /// For example, Excel in en-GB with the thread in en-US passes both tests and gets
        /// ExcelConnection.Instance. Excel in de-DE gets NonEnglishExcelConnection.Instance even
        /// when the thread culture is English. The prefix test ignores case, so "EN-us" also
        /// counts.
        /// </summary>
        public Module()
        {
            // The English connection only when both Excel's language and the thread's culture are English.
            _excelConnection = ExcelConnection.Culture.Name.StartsWith("en", StringComparison.CurrentCultureIgnoreCase) && CultureInfo.CurrentCulture.Name.StartsWith("en", StringComparison.CurrentCultureIgnoreCase) ? ExcelConnection.Instance : NonEnglishExcelConnection.Instance;
        }

        /// <summary>
        /// Built on the first read and returned unchanged after that. Later changes to the returned
        /// object therefore show up for every caller.
        /// </summary>
        protected static JsonSerializerSettings JsonSerializerSettings
        {
            get
            {
                // Only the first access reaches this branch, which adds the three converters and
                // sets indented output once.
                if (_jsonSettings == null)
                {
                    _jsonSettings = new JsonSerializerSettings();
                    _jsonSettings.Converters.Add(new PageConnectionGroupConverter());
                    _jsonSettings.Converters.Add(new GroupingConverter());
                    _jsonSettings.Converters.Add(new TupleConverter());
                    _jsonSettings.Formatting = Formatting.Indented;
                }

                return _jsonSettings;
            }
        }

        /// <summary>
        /// Ninject resolves most of these bindings lazily, when a type is first requested, so their
        /// order here does not matter. The exception is the AIU updater binding further down.
        /// </summary>
        public override void Load()
        {
            Bind<IBackupCreator>()
                .To<BackupCreator>();

            Bind<IBackupRestore>()
                .To<BackupRestore>();

            Bind<IConnectedWorkbooksRepository>()
                .To<ConnectedWorkbooksRepository>()
                .InSingletonScope();

            Bind<IWorkspaceAccessProvider>()
                .To<WorkspaceAccessProvider>()
                .InSingletonScope();

            Bind<IConnectedWorksheetRepository>()
                .To<ConnectedWorksheetRepository>()
                .InSingletonScope();

            // With one singleton binding for both interfaces, the subject that receives OnNext and
            // the observable that consumers subscribe to are one object. A User pushed through
            // ISubject therefore reaches every IObservable subscriber, and the same holds for the
            // Workspace[] subject below.
            Bind<ISubject<User>, IObservable<User>>()
               .To<Subject<User>>()
               .InSingletonScope();

            Bind<ISubject<Workspace[]>, IObservable<Workspace[]>>()
                .To<Subject<Workspace[]>>()
                .InSingletonScope();

            // One ConnectionSheetTracker instance serves all four interfaces, so tracking, sheet,
            // group and metadata queries all see the same state.
            Bind<IConnectionTracker,
                    IConnectionSheetTracker,
                    IConnectionGroupTracker,
                    IConnectionMetadataProvider>()
                .To<ConnectionSheetTracker>()
                .InSingletonScope();

            Bind<ISheetValuesComparer>()
                .To<SheetValuesComparer>();

            Bind<IConnectionValidator>()
                .To<ConnectionValidator>()
                .InSingletonScope();
            
            // This is the connection chosen by culture in the constructor, not one created by
            // Ninject.
            Bind<IExcelConnection>()
                .ToConstant(_excelConnection);

            Bind<ISheetTabStyleController>()
                .To<SheetTabStyleController>()
                .InSingletonScope();

            Bind<ISheetRepository>()
                .To<SheetRepository>()
                .InSingletonScope();

            Bind<INamedRangeRepository>()
                .To<NamedRangeRepository>()
                .InSingletonScope();

            // The factory is built and given all its parsers before it is bound, so anything that
            // resolves CellFactory gets it fully set up.
            var cellFactory = new CellFactory();

            cellFactory.RegisterParser<DateTimeCell>(DateTimeCell.TryParse);
            cellFactory.RegisterParser<PeriodCell>(PeriodCell.TryParse); 
            cellFactory.RegisterParser<LinkCell>(LinkCell.TryParse);
            cellFactory.RegisterParser<EmailCell>(EmailCell.TryParse);
            cellFactory.RegisterParser<FormulaCell>(FormulaCell.TryParse);
            cellFactory.RegisterParser<BooleanCell>(BooleanCell.TryParse);
            cellFactory.RegisterParser<TextCell>(TextCell.TryParse);
            cellFactory.RegisterParser<NumberCell>(NumberCell.TryParse);
            cellFactory.RegisterParser<ValueCell>(ValueCell.TryParse);
            cellFactory.RegisterParser<Spreadsheet.Cell.NullCell>(Spreadsheet.Cell.NullCell.TryParse);
            
            // The Excel parser set registers eight cell types. It has no PeriodCell or FormulaCell
            // entry, unlike the general set above.
            cellFactory.RegisterParserExcel<DateTimeCell>(DateTimeCell.TryParseExcel);
            cellFactory.RegisterParserExcel<LinkCell>(LinkCell.TryParseExcel);
            cellFactory.RegisterParserExcel<EmailCell>(EmailCell.TryParseExcel);
            cellFactory.RegisterParserExcel<BooleanCell>(BooleanCell.TryParseExcel);
            cellFactory.RegisterParserExcel<TextCell>(TextCell.TryParseExcel);
            cellFactory.RegisterParserExcel<NumberCell>(NumberCell.TryParseExcel);
            cellFactory.RegisterParserExcel<ValueCell>(ValueCell.TryParseExcel);
            cellFactory.RegisterParserExcel<Spreadsheet.Cell.NullCell>(Spreadsheet.Cell.NullCell.TryParseExcel);

            // This is the same instance whose methods the two delegate bindings below hand out.
            Bind<CellFactory>().ToConstant(cellFactory);

            // CellRepository asks for two Try delegate types that differ only by one extra string
            // parameter. This one maps to TryCreateCell and the next to TryCreateCellExcel, both
            // on the single cellFactory. Because of WhenInjectedInto, these delegate types resolve
            // only when injected into CellRepository.
            Bind<Try<Type, Spreadsheet.Sheet.ISheet, object, string, bool?, Spreadsheet.Cell.ICell>>()
                .ToMethod(x => cellFactory.TryCreateCell)
                .WhenInjectedInto<CellRepository>();

            Bind<Try<Type, Spreadsheet.Sheet.ISheet, object, string, string, bool?, Spreadsheet.Cell.ICell>>()
                .ToMethod(x => cellFactory.TryCreateCellExcel)
                .WhenInjectedInto<CellRepository>();

            Bind<ICellRepository>()
                .To<CellRepository>()
                .InSingletonScope();

            Bind<IWriteBackController>()
                .To<WriteBackController>()
                .InSingletonScope();

            Bind<IChangesController>()
                .To<ChangesController>()
                .InSingletonScope();

            Bind<IConnectionChangesViewModelController>()
                .To<ConnectionChangesViewModelController>()
                .InSingletonScope();

            Bind<IGroupSyncController>()
                .To<GroupSyncController>()
                .InSingletonScope();

            // Has no scope, so each request gets a new serializer for writable values made of
            // (byte, object) pairs.
            Bind<ISerializer<Spreadsheet.Cell.IWritableValues<(byte, object)>>>()
                .To<WritableValuesSerializer>();

            Bind<ITaskPaneFactoryProxy>()
                .To<ExcelTaskPaneFactoryProxy>()
                .InSingletonScope();

            Bind<ITaskPaneFactory>()
                .To<ExcelTaskPaneFactory>()
                .InSingletonScope();

            Bind<IWindowHelper>()
                .To<WindowHelper>()
                .InSingletonScope();

            Bind<IDialogWindowFactory>()
                .To<DialogWindowFactory>()
                .InSingletonScope();

            Bind<IViewFactory>()
                .To<ExcelViewFactory>()
                .InSingletonScope();
            
            // These factory and provider bindings have no scope, so each injection creates a new
            // instance.
            Bind<ISharedStringProvider>()
                .To<SharedStringProvider>();

            Bind<ICommandViewModelFactory>()
                .To<CommandViewModelFactory>();

            Bind<ISearchableStringListViewModelFactory>()
                .To<SearchableStringListViewModelFactory>();

            Bind<IRemapConnectionsViewModelFactory>()
                .To<RemapConnectionsViewModelFactory>();

            Bind<IWorkbookUpgradeViewModelFactory>()
                .To<WorkbookUpgradeViewModelFactory>();
            
            Bind<IWorkbookBackupDialogViewModelFactory>()
                .To<WorkbookBackupDialogViewModelFactory>();

            Bind<IUpdateAvailablePromptViewModelFactory>()
                .To<UpdateAvailablePromptViewModelFactory>();

            Bind<IAboutDialogViewModelFactory>()
                .To<AboutDialogViewModelFactory>();

            Bind<IExcelStringProvider>()
                .To<ExcelStringProvider>();

            Bind<IConnectionViewModelFactory>()
                .To<ConnectionViewModelFactory>();

            Bind<IExcelViewModelFactoryFacade>()
                .To<ExcelViewModelFactoryFacade>();

            Bind<IRibbonIconProvider>()
                .To<RibbonIconProvider>()
                .InSingletonScope();

            Bind<IRibbonStringProvider>()
                .To<RibbonStringProvider>()
                .InSingletonScope();

            Bind<IRibbonAdapter>()
                .To<RibbonAdapter>()
                .InSingletonScope();

            Bind<IEmailSupportBodyProvider>()
                .To<EmailSupportBodyProvider>()
                .InSingletonScope();

            // A single LimitsValueProvider singleton answers all seven provider interfaces, so the
            // URIs, addresses, limits and version info all come from one object.
            Bind(typeof(IFeedbackUriProvider), typeof(IHelpUriProvider),
                typeof(IObsazaUriProvider), typeof(IEmailSupportAddressProvider),
                typeof(IExcelLimitsProvider), typeof(IBaseUriProvider), typeof(ILatestVersionInfoProvider))
                .To<LimitsValueProvider>()
                .InSingletonScope();

            Bind<ISupportInfoProvider>()
                .To<SupportInfoProvider>()
                .InSingletonScope();

            Bind<IDorriliaEmailSender>()
                .To<DorriliaEmailSender>()
                .InSingletonScope();

            Bind<ISupportEmailAttachmentProvider>()
                .To<SupportEmailAttachmentProvider>();

            // With ToSelf, classes can depend on the concrete MapiEmailBuilder directly, and each
            // request creates a new builder.
            Bind<MapiEmailBuilder>()
                .ToSelf();

            Bind<IRibbonMessageFactory>()
                .To<RibbonMessageFactory>()
                .InSingletonScope();

            // Asking for AppController or for ISessionManager returns the same singleton.
            Bind<AppController, ISessionManager>()
                .To<AppController>()
                .InSingletonScope();

            // The task pane manager can likewise be resolved by its interface or its concrete
            // type, and both give one instance.
            Bind<IExcelTaskPaneManager, ExcelTaskPaneManager>()
                .To<ExcelTaskPaneManager>()
                .InSingletonScope();

            // A concrete type bound to itself, made singleton so that every dependent shares one
            // deprecation controller.
            Bind<FrontDoorDeprecationController>()
                .To<FrontDoorDeprecationController>()
                .InSingletonScope();

            Bind<IKernelFacade>()
                .To<KernelFacade>()
                .InSingletonScope();

            // Has no scope, so each request gets a new logging factory.
            Bind(typeof(ILoggingFactory))
                .To(typeof(LoggingFactory));

            // This open generic mapping makes a request for ILoggingFactory<T> produce
            // LoggingFactory<T> for any T.
            Bind(typeof(ILoggingFactory<>))
                .To(typeof(LoggingFactory<>));

            Bind<IConnectionSupportLevelProvider>()
                .To<ConnectionSupportLevelProvider>();

            Bind<Installer.Helpers.Interfaces.IAdvInstallerHelper>()
                .To<Installer.Helpers.AdvInstallerHelper>()
                .InSingletonScope();

            Bind<Installer.Helpers.Interfaces.IAdvInstallerUpdaterIni>()
                .To<Installer.Helpers.AdvInstallerUpdaterIni>();

            // Kernel.Get runs now, during Load, so the INI binding above must already exist.
            // Because that binding has no scope, this creates its own INI instance, and
            // aiuFileName is read only once and fixed for every AIU updater created later. The
            // argument name "AUIfullName" has to match the constructor parameter name, since
            // Ninject matches constructor arguments by name.
            Bind<Installer.Helpers.Interfaces.IAdvInstallerUpdaterAiu>()
                .To<Installer.Helpers.AdvInstallerUpdaterAiu>()
                .WithConstructorArgument("AUIfullName", this.Kernel.Get<Installer.Helpers.Interfaces.IAdvInstallerUpdaterIni>().aiuFileName);

            // The updates controller is a singleton, so the AIU updater it receives is injected
            // once and kept.
            Bind<IUpdatesController>()
                .To<UpdatesController>()
                .InSingletonScope();

            // Open generic binding: each IInstallerHelpersLoggingFactory<T> resolves to
            // InstallerHelpersLoggingFactory<T>, with a new instance per request.
            Bind(typeof(Installer.Helpers.Interfaces.IInstallerHelpersLoggingFactory<>))
                .To(typeof(Installer.Helpers.InstallerHelpersLoggingFactory<>));

            Bind<ICellValueChangeViewModelFactory>()
                .To<CellValueChangeViewModelFactory>();

            // Has no scope, so each request gets a new SSO view factory.
            Bind<ISsoViewFactory>()
                .To<SsoViewFactory>();
        }
    }
}
