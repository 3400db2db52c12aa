/*
 * Runs PowerPoint add-in jobs end to end against a local Quatavio server that each test instance
 * owns. Kernel() starts that server, builds the add-in's module set and pushes a data source
 * pointing at it; after that, repositories and the data source resolved from the kernel talk to
 * it. Tests cover basic sign-in and sign-out, connections read from a presentation opened after
 * startup, a table built and refreshed from a served view, and connections created and edited
 * through their view models. xUnit creates a new instance per test and calls Dispose afterwards,
 * which stops the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Classes.Connections;
using Dorrilia.Office.AddIn.Helpers;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.PowerPointAddIn;
using Dorrilia.PowerPointAddIn.UI.Logic;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.ViewModels;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Data.Repositories;
using Ninject;
using Xunit;

namespace Dorrilia.Office.Tests
{
    /// <summary>The PowerPoint add-in's kernel (modules as Dorrilia.PowerPointAddIn's Bootstrapper joins them) against the stand-in server.</summary>
    [Collection("powerpoint")] // one PowerPoint application (Globals) for all
    public class PowerPointJobTests : IDisposable
    {
        /// <summary>
        /// Minimal data source: a fixed name and endpoint, an auth server equal to QuatavioServer,
        /// and empty reset and features URLs. Kernel() sets only QuatavioServer.
        /// </summary>
        private class DataSource : IDataSourceSettings
        {
            public string Name => "Local"; public bool IsSso { get; set; } public string QuatavioServer { get; set; } public string AuthServer => QuatavioServer;
            public string AuthSsoServer { get; set; } public string PasswordResetUrl => ""; public string Endpoint => "/extensions/0/3/"; public string FeaturesUrl => "";
            public string LaunchDarklyMobileKey { get; set; } public string LaunchDarklyRelayProxyUrl { get; set; } public bool IsReadOnly { get; set; }
        }

        /// <summary>
        /// Created with each test instance. It is started only when Kernel() is called.
        /// </summary>
        private readonly QuatavioServer.Server server = new QuatavioServer.Server();

        public void Dispose() => server.Stop();

        private StandardKernel Kernel()
        {
            var url = server.Start(0).AbsoluteUri.TrimEnd('/');
            var kernel = new StandardKernel(new Dorrilia.CoreLib.CoreLibModule(), new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(),
                new Dorrilia.Integrations.Common.Settings.SettingsModule("PowerPointAddinTests"), new Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule(),
                new Dorrilia.Extensions.ProxyResolver.ProxyResolverModule(), new Dorrilia.PowerPointAddIn.BindingModules.PPTQuatavioModule(), new NinjectBindings());
            // Pushing the data source onto the subject points the kernel's clients at the server,
            // so every client resolved from the returned kernel uses it.
            kernel.Get<ISubject<IDataSourceSettings>>().OnNext(new DataSource { QuatavioServer = url });
            return kernel;
        }

        [Fact]
        public void Basic_sign_in_lets_the_data_clients_read_and_sign_out_stops_them()
        {
            var kernel = Kernel();

            // The wrong password is refused and the right one accepted, which shows the sign-in
            // result depends on the server's check.
            Assert.False(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "wrong").Result);
            Assert.True(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1").Result);
            Assert.Equal("Ada", kernel.Get<IUserRepository>().Read(default).Result.Forename);
            // Sign out (btnLogOut, with the kernel as PowerPointRibbon hands it on): the module's TryLogoutMessage handler strips the token, so the next read is refused.
            var app = kernel.Get<ApplicationViewModel>();
            app.SetKernel(kernel);
            app.ProcessLogOut();
            // .Result wraps the failure in an AggregateException. The refused read surfaces as its
            // inner UnauthorizedAccessException.
            Assert.IsType<UnauthorizedAccessException>(Assert.Throws<AggregateException>(() => kernel.Get<IUserRepository>().Read(default).Result).InnerException);
        }

        [Fact]
        public void Presentation_opened_after_a_start_with_none_open_has_its_own_connections_read()
        {
            // The add-in started on PowerPoint's start screen (no presentation); one stored with a connection is opened later.
            var powerPoint = new Application();
            // Startup runs with no presentation open, so the cache checked below can only come
            // from the add-in reacting to a later open.
            new PowerPointAddIn.PowerPointAddin(powerPoint).Startup();
            var second = powerPoint.Presentations.Add();
            var stored = new DocumentCache();
            stored.Connections.Add(new DocumentConnection { Id = 1, Connection = "Sales" });
            CustomPartsController.AddCustomXmlPartToPresentation(second, SerialisationHelper.SerialiseToXml(stored));
            // Closing it makes the Open below a separate open for the add-in to handle.
            second.Close();

            // Opening triggers the add-in's load, which reads the part into the shared
            // PowerPointConnectionHelper.Instance cache the assertion inspects.
            powerPoint.Presentations.Open(second.FullName);
            Assert.Equal("Sales", PowerPointConnectionHelper.Instance.DocumentCache.Connections.Single().Connection);
        }

        [Fact]
        public void Table_built_from_a_served_view_shows_the_new_value_after_refresh()
        {
            var kernel = Kernel();
            // Signs in first so the service calls that follow are authorised.
            Assert.True(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1").Result);
            var quatavio = new QUATAVIOService(kernel.Get<Dorrilia.Office.AddIn.Interfaces.IDorriliaDataSource>());
            // Guid.Parse accepts the 32-digit form and ignores case. These are the same workspace
            // and model ids the edit test stores in dashed lowercase form.
            var connection = new DorriliaConnection { Id = 1, WorkspaceId = Guid.Parse("a1b2c3d4e5f60718293a4b5c6d7e8f90"), ModelId = Guid.Parse("C0FFEE00112233445566778899AABBCC"), ModuleId = 102000000001, ViewId = 104000000001 };
            // Each call fetches the view definition and result again, so calling it after the
            // server data changes returns the new values. The selector passes each page's selected
            // member id.
            Func<ViewDataTable> read = () =>
            {
                var view = quatavio.GetViewDefinitionAndResult(connection.WorkspaceId, connection.ModelId, connection.ModuleId, connection.ViewId,
                    v => v.Definition.PageAxis.Pages.Select(p => p.SelectedDimensionMemberID).ToArray(), default);
                return ConnectionHelper.BuildViewDataTable(view.Item2, quatavio.GetDimensionsAndMembers(connection.WorkspaceId, connection.ModelId, connection.ModuleId, default),
                    view.Item1, quatavio, default, connection.ToDocConnection());
            };
            var slide = new Application().Presentations.Add().Slides.Add(1, PpSlideLayout.ppLayoutBlank);
            // The table builder adds the table to the blank slide as its only shape, hence
            // Shapes[1] below.
            new ComponentTableBuilder(slide).Construct(new BuilderConstructRequest(read(), new SyncDimensionViewModel[0], false, false), null, null);
            var table = slide.Shapes[1].Table;
            // Reads the text of row r, column c; PowerPoint table indices start at 1.
            Func<int, int, string> cell = (r, c) => table.Cell(r, c).Shape.TextFrame.TextRange.Text;
            Assert.Equal(new[] { "Units", "405", "120" }, new[] { cell(2, 1), cell(2, 2), cell(2, 3) });

            // Refresh as ViewModelCommandHelper.QUATAVIO_UpdateShapeData does it per shape (the path above it takes a WPF ProgressDialog).
            server.Data.Workspaces[0].Models[0].Modules[0].Cells["Units|North|Jan 24"] = 200;
            // GetBuilder picks the table builder for the existing shape, and Refresh rewrites its
            // cells in place from freshly read data.
            ComponentBuilderFactory.GetBuilder(MsoShapeType.msoTable, slide.Shapes[1], new DocumentCache()).Refresh(new BuilderConstructRequest(read(), new SyncDimensionViewModel[0], false, false));
            Assert.Equal(new[] { "485", "200", "EUR 1,900.00" }, new[] { cell(2, 2), cell(2, 3), cell(4, 3) });
        }
            /// <summary>
            /// Signs in with the test user's basic credentials. The assertion stops the test here
            /// if sign-in fails.
            /// </summary>
            private static IDorriliaDataSource SignedIn(StandardKernel kernel)
        {
            Assert.True(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1").Result);
            return kernel.Get<IDorriliaDataSource>();
        }

        [Fact]
        public void Created_connection_picks_a_served_view_and_is_stored_in_the_presentation()
        {
            // Each selection fills the next list. Single requires the server to offer exactly one
            // customer, workspace and model.
            var vm = new CreateConnectionViewModel(SignedIn(Kernel()), new ApplicationSettings()) { ConnectionName = "Sales" };
            vm.SelectedCustomer = vm.Customers.Single();
            vm.SelectedWorkspace = vm.Workspaces.Single();
            vm.SelectedModel = vm.Models.Single();
            // ViewsUI is keyed by view id, so this picks view 104000000001 of the module named
            // "Revenue".
            vm.SelectedConnectionObject = vm.Modules.Single(m => m.Module.Name == "Revenue").ViewsUI[104000000001];
            Assert.True(vm.ValidateConnection());

            // The data model serialised into the presentation's custom XML part and read back (the connection built with ToDocConnection).
            var presentation = new Application().Presentations.Add();
            var cache = new DocumentCache();
            cache.Connections.Add(vm.Connection.ToDocConnection());
            CustomPartsController.AddCustomXmlPartToPresentation(presentation, SerialisationHelper.SerialiseToXml(cache));
            var stored = SerialisationHelper.DeserialiseFromString<DocumentCache>(CustomPartsController.RetrieveCustomXMLPart(presentation)).Connections.Single();
            // Workspace, model, module and view names come from the server's data. ViewId is kept
            // as a string.
            Assert.Equal(new[] { "Sales", "Finance Planning", "Sales Plan", "Revenue", "104000000001", "Revenue by month" },
                new[] { stored.Connection, stored.Workspace, stored.Model, stored.Module, stored.ViewId, stored.View });
        }

        [Fact]
        public void Edited_connection_starts_on_its_stored_view_and_keeps_its_id_with_the_new_view()
        {
            // DocumentConnection holds every id as a string. Id 3 lets the test check that the id
            // survives the edit.
            var stored = new DocumentConnection { Id = 3, Connection = "Sales", CustomerId = "6b1f3c2a-9d4e-4f0a-8b7c-5d6e7f809a1b",
                WorkspaceId = "a1b2c3d4-e5f6-0718-293a-4b5c6d7e8f90", ModelId = "c0ffee00-1122-3344-5566-778899aabbcc", ModuleId = "102000000001", ViewId = "104000000001" };
            var vm = new EditConnectionViewModel(SignedIn(Kernel()), new ConnectionViewModel(stored, null), new ApplicationSettings());
            // The view model starts on the stored view, with its string id parsed to a number.
            Assert.Equal(104000000001, vm.Connection.ViewId);

            // Picks a view in another module, which changes both the module id and the view id.
            vm.SelectedConnectionObject = vm.Modules.Single(m => m.Module.Name == "Region Settings").ViewsUI[104000000002];
            var saved = vm.Connection.ToDocConnection();
            // The id and name stay the same, while the module and view ids follow the new
            // selection.
            Assert.Equal(new[] { "3", "Sales", "102000000002", "104000000002" }, new[] { saved.Id.ToString(), saved.Connection, saved.ModuleId, saved.ViewId });
        }
    }
}
