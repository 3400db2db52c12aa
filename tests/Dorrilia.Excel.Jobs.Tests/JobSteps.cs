using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Authentication.ViewModels;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Repositories;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using Ninject;
using Xunit;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>The steps the job tests share.</summary>
    public static class JobSteps
    {
        public static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++) await Task.Delay(100);
            Assert.True(done());
        }

        /// <summary>Basic sign-in (AppController.TryUserLogin): the data source pushed, the view model LoginView is given, the user's name
        /// and password typed and Log in clicked.</summary>
        public static async Task<BasicAuthViewModel> SignIn(IKernel kernel)
        {
            var source = kernel.Get<IApplicationSettings>().GetSelectedDataSourceSettings();
            kernel.Get<ISubject<IDataSourceSettings>>().OnNext(source);
            var facade = kernel.Get<IKernelFacade>();
            var vm = new BasicAuthViewModel(facade.AuthenticationBasicRepository, facade.UserRepository, facade.FetchWorkspaceRepository(), source,
                new LimitsValueProvider(), kernel.Get<IApplicationSettingsRepository>(), kernel.Get<IDataSourceHelper>(),
                kernel.Get<IWorkspaceAccessProvider>()) { Username = "ada@example.test", Password = "ada-pass-1" };
            vm.AttemptLoginCommand.Execute(null);
            await Until(() => vm.User != null);
            return vm;
        }

        /// <summary>AppController as the kernel joins it, with the members the given handler step reads (its constructor needs WPF, which
        /// Mono lacks).</summary>
        public static AppController Controller(IKernel kernel, params string[] fields)
        {
            var controller = (AppController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AppController));
            foreach (var field in fields.Select(f => typeof(AppController).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)))
                field.SetValue(controller, kernel.Get(field.FieldType));
            return controller;
        }

        public static object Cell(ISheet sheet, int row, int column) =>
            ((Worksheet)((Application)ExcelDnaUtil.Application).ActiveWorkbook.Sheets[sheet.Name]).Cells[row, column].Value2;

        /// <summary>What AppController.CreateConnectionAsync runs once the CreateConnectionView closes: the wizard's selection (the Revenue
        /// module, every row and column member, page member <paramref name="month"/>, or the page as it starts if null), CreateProgressViewModel
        /// (PerformWrite; Start() can't run under Mono) into a new sheet (of a new workbook), then AddConnectionToSheet.</summary>
        public static async Task<(ISheet Sheet, DorriliaConnection Connection)> CreateConnection(IKernel kernel, string month = "Jan 24", bool newWorkbook = true,
            bool writable = false)
        {
            var facade = kernel.Get<IKernelFacade>();
            await SignIn(kernel);
            var excel = (Application)ExcelDnaUtil.Application;
            if (newWorkbook) excel.Workbooks.Add(); else excel.ActiveWorkbook.Worksheets.Add();
            var sheet = await facade.SheetRepository.GetActiveSheet();
            var settings = kernel.Get<IApplicationSettings>().WorkbookSettings;
            var queue = kernel.Get<IReactiveMessageQueue>();
            var vm = new CreateConnectionViewModel(facade, facade.QuatavioServer, ImmutableVector.Zero, settings, kernel.Get<IExcelLimitsProvider>(),
                kernel.Get<IHelpUriProvider>(), kernel.Get<IApplicationHostInformationProvider>(), kernel.Get<IExcelStringProvider>(), queue,
                kernel.Get<IWorkbookTracker>(), sheet.ID) { IsWritable = writable };
            await Until(() => vm.Workspaces.Count > 0);
            vm.SelectedWorkspace = vm.Workspaces[0];
            await Until(() => vm.Models.Count > 0);
            vm.SelectedModel = vm.Models[0];
            await Until(() => vm.Modules.Count > 0);
            vm.SelectedConnectionObject = vm.Modules.First(m => m.Module.Name == "Revenue");
            await Until(() => vm.Connection != null);
            var pivot = vm.PivotAndFilterVM; // its pivot step: select all on rows and columns; on the page its start member (Q1 24) unticked, the month ticked
            foreach (var dimension in pivot.Rows.Concat(pivot.Columns)) dimension.SelectAllCommand.Execute(null);
            foreach (var filter in month == null ? new string[0] : new[] { "Q1 24", month })
            {
                pivot.Pages.Single().Filter = filter;
                pivot.Pages.Single().SelectAllCommand.Execute(null);
            }
            Assert.True(pivot.ValidateConnection(), pivot.ValidationMessage); // Finish
            var create = new CreateProgressViewModel(sheet, vm.Connection, ImmutableVector.Zero, ProgressType.Create, settings, (d, r, c) => Task.FromResult(true),
                1000, facade, kernel.Get<IExcelConnection>(), queue, kernel.Get<IConnectedWorkbooksRepository>(), kernel.Get<IConnectedWorksheetRepository>());
            await create.PerformWrite(create.ConnectionData, ImmutableVector.Zero, default);
            Assert.Equal(RefreshProgressState.Completed, create.ConnectionData.State);
            facade.ConnectionGroupTracker.TryAdd(new SheetMetadata(sheet.ID, "Revenue", System.Drawing.Color.Green, sheet.Name), vm.Connection);
            return (sheet, vm.Connection);
        }

        /// <summary>What AppController.RefreshWorksheetAsync runs below its progress view (RefreshWorksheetMessage): RefreshProgressViewModel and
        /// Start()'s body (Start names PresentationCore). Whether it refreshed, and the state it ended in.</summary>
        public static async Task<(bool Refreshed, RefreshProgressState State)> Refresh(IKernel kernel, ISheet sheet, DorriliaConnection connection)
        {
            var facade = kernel.Get<IKernelFacade>();
            var refresh = new RefreshProgressViewModel(sheet, connection, ProgressType.Refresh, kernel.Get<IApplicationSettings>().WorkbookSettings, facade,
                kernel.Get<IExcelConnection>(), kernel.Get<IReactiveMessageQueue>(), (d, r, c) => Task.FromResult(true), 1000, kernel.Get<IConnectedWorkbooksRepository>(),
                kernel.Get<IConnectedWorksheetRepository>(), kernel.Get<IWorkspaceAccessProvider>(), null, kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            var refreshed = await refresh.PerformRefresh(refresh.ConnectionData, facade.NamedRangeRepository, facade.CellRepository, facade.SheetRepository,
                facade.CellFactory, kernel.Get<IConnectedWorksheetRepository>(), default, new CancellationTokenSource(), kernel.Get<IWorkspaceAccessProvider>(),
                null, kernel.Get<RemoveAutoFilterOnRefreshFeatureToggle>());
            return (refreshed, refresh.ConnectionData.State);
        }

        /// <summary>The flag values LaunchDarkly serves (its stand-in reads the file LAUNCHDARKLY_FLAGS_FILE names), and the selected data
        /// source with a LaunchDarkly mobile key (as the built-in ones have), pushed as the data sources dialog does.</summary>
        public static void ServeFlags(IKernel kernel, string folder, object flagValues)
        {
            var file = Path.Combine(folder, "flags.json");
            File.WriteAllText(file, JObject.FromObject(new { flagValues }).ToString());
            Environment.SetEnvironmentVariable("LAUNCHDARKLY_FLAGS_FILE", file);
            var source = DataSourceViewModelFactory.Create(kernel.Get<IApplicationSettings>().GetSelectedDataSourceSettings());
            source.LaunchDarklyMobileKey = "mob-jobs-test";
            kernel.Get<ISubject<IDataSourceSettings>>().OnNext(source);
        }
    }
}
