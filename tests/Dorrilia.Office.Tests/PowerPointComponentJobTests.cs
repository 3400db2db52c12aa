/*
 * Chart building, refresh of a chart from the presentation's component list, and editing of a
 * chart to another page member are each run below their WPF windows, against a
 * QuatavioServer.Server started in the constructor. xUnit makes a new instance per test, so each
 * test gets its own server, stopped by Dispose. The constructor builds a Ninject kernel, publishes
 * settings pointing at the server, signs in and creates the QUATAVIOService. Read stands in for
 * the wizard's pages step and builder request. Sheet reads values back from a chart's embedded
 * workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Classes.Connections;
using Dorrilia.Office.AddIn.Helpers;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.PowerPointAddIn;
using Dorrilia.PowerPointAddIn.BL.Helpers;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Ninject;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Dorrilia.Office.Tests
{
    /// <summary>Chart, edit and refresh jobs of the PowerPoint add-in, below their WPF windows, against the stand-in server.</summary>
    [Collection("powerpoint")] // one PowerPoint application (Globals) for all
    public class PowerPointComponentJobTests : IDisposable
    {
        private class DataSource : IDataSourceSettings
        {
            /// <summary>
            /// Only QuatavioServer is set by the test; AuthServer returns the same address, so
            /// sign-in goes to the same server.
            /// </summary>
            public string Name => "Local"; public bool IsSso { get; set; } public string QuatavioServer { get; set; } public string AuthServer => QuatavioServer;
            public string AuthSsoServer { get; set; } public string PasswordResetUrl => ""; public string Endpoint => "/extensions/0/3/"; public string FeaturesUrl => "";
            public string LaunchDarklyMobileKey { get; set; } public string LaunchDarklyRelayProxyUrl { get; set; } public bool IsReadOnly { get; set; }
        }

        /// <summary>
        /// Page member id used by the edit test; the rebuilt chart's tag must carry it as its page.
        /// </summary>
        private const long South = 101000000012;
        private readonly QuatavioServer.Server server = new QuatavioServer.Server();
        private readonly QUATAVIOService quatavio;
        /// <summary>
        /// These ids select the one view every test reads; ModuleId also decides the two axis flags
        /// in Read.
        /// </summary>
        private readonly DorriliaConnection connection = new DorriliaConnection { Id = 1, WorkspaceId = Guid.Parse("a1b2c3d4e5f60718293a4b5c6d7e8f90"),
            ModelId = Guid.Parse("C0FFEE00112233445566778899AABBCC"), ModuleId = 102000000001, ViewId = 104000000001 };

        public PowerPointComponentJobTests()
        {
            var kernel = new StandardKernel(new Dorrilia.CoreLib.CoreLibModule(), new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(),
                new Dorrilia.Integrations.Common.Settings.SettingsModule("PowerPointAddinTests"), new Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule(),
                new Dorrilia.Extensions.ProxyResolver.ProxyResolverModule(), new Dorrilia.PowerPointAddIn.BindingModules.PPTQuatavioModule());
            // The address returned by Start, without its trailing slash, is published on the
            // settings subject before signing in.
            kernel.Get<ISubject<IDataSourceSettings>>().OnNext(new DataSource { QuatavioServer = server.Start(0).AbsoluteUri.TrimEnd('/') });
            // Result blocks until sign-in finishes; the constructor fails if it is refused.
            Assert.True(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1").Result);
            quatavio = new QUATAVIOService(kernel.Get<IDorriliaDataSource>());
        }

        public void Dispose() => server.Stop();

        /// <summary>
        /// What the pages step (StepSelectPagesViewModel) reads and the wizard's PrepareBuilderRequest hands the builder: the view on the
        /// given pages (the view's own when none), for a chart without totals and non-numeric items, with its page dimensions.
        /// </summary>
        private BuilderConstructRequest Read(bool chart, params long[] pages)
        {
            // The page selector returns the given pages, or, when none are given, each page
            // dimension's selected member from the view's own definition. Item1 of the result is
            // the definition and Item2 is the cell data.
            var view = quatavio.GetViewDefinitionAndResult(connection.WorkspaceId, connection.ModelId, connection.ModuleId, connection.ViewId,
                v => pages.Length > 0 ? pages : v.Definition.PageAxis.Pages.Select(p => p.SelectedDimensionMemberID).ToArray(), default);
            var all = quatavio.GetDimensionsAndMembers(connection.WorkspaceId, connection.ModelId, connection.ModuleId, default);
            var table = ConnectionHelper.BuildViewDataTable(view.Item2, all, view.Item1, quatavio, default, connection.ToDocConnection());
            // Charts drop totals and non-numeric items from the table before building.
            if (chart)
            {
                QUATAVIOViewDataTableHelper.RemoveTotals(table, view.Item1, all);
                QUATAVIOViewDataTableHelper.RemoveNonNumeric(table, view.Item1, all);
            }
            var dimensions = view.Item1.Definition.PageAxis.Pages.PageDimensionsAsModelDimensions(all).Select(d => new SyncDimensionViewModel(d)).ToArray();
            var definition = view.Item1.Definition;
            // Each flag is true when the module's own id is among the column or row axis
            // dimensions.
            return new BuilderConstructRequest(table, dimensions, definition.ColumnAxis.DimensionIDs.Contains(connection.ModuleId),
                definition.RowAxis.DimensionIDs.Contains(connection.ModuleId)) { IsAutoTitle = chart };
        }

        private static Slide NewSlide() => new Application().Presentations.Add().Slides.Add(1, PpSlideLayout.ppLayoutBlank);

        /// <summary>
        /// Reads the top-left rows×columns block of the chart's first data worksheet, mapping
        /// 1-based Excel cells to the 0-based array.
        /// </summary>
        private static object[,] Sheet(Chart chart, int rows, int columns)
        {
            var sheet = (Excel.Worksheet)((Excel.Workbook)chart.ChartData.Workbook).Worksheets[1];
            var values = new object[rows, columns];
            for (var r = 0; r < rows; r++) for (var c = 0; c < columns; c++) values[r, c] = sheet.Cells[r + 1, c + 1].Value2;
            return values;
        }

        [Fact]
        public void Chart_added_from_a_served_view_holds_its_values_in_the_chart_data_sheet()
        {
            var slide = NewSlide();

            // AddChart opens AddChartView with ComponentType.Bar; its wizard builds with ComponentChartBuilder(slide, type).
            new ComponentChartBuilder(slide, ComponentType.Bar).Construct(Read(true), null, null);

            var chart = slide.Shapes[1].Chart;
            Assert.Equal(XlChartType.xlBarClustered, chart.ChartType);
            Assert.Equal("Region: North", chart.ChartTitle.Text);
            // Line items on rows, months on columns, the quarter total and the text line item left out.
            Assert.Equal("Sheet1!$A$1:$D$4", chart.SourceData);
            // Cast enumerates the 2×4 array row by row: the header row (empty corner, three
            // months), then Units with 120, 135 and 150.
            Assert.Equal(new object[] { null, "Jan 24", "Feb 24", "Mar 24", "Units", 120d, 135d, 150d }, Sheet(chart, 2, 4).Cast<object>());
        }

        [Fact]
        public void Chart_refreshed_from_the_refresh_list_shows_the_changed_server_value()
        {
            var app = new Application();
            var presentation = app.Presentations.Add();
            // The add-in is created over this application and given the presentation before any
            // component is built.
            new PowerPointAddIn.PowerPointAddin(app).LoadDocumentModel(presentation);
            new ComponentChartBuilder(presentation.Slides.Add(1, PpSlideLayout.ppLayoutBlank), ComponentType.Column).Construct(Read(true), null, null);
            // Jan for North changes from 120 to 200 on the server; the chart still holds 120 until
            // the update below.
            server.Data.Workspaces[0].Models[0].Modules[0].Cells["Units|North|Jan 24"] = 200;

            // Refresh (ApplicationViewModel.Refresh): each connection's dimensions read, the presentation's components listed with
            // them as RefreshDataViewModel does (its constructor names WPF's Window), each page read once (QUATAVIO_GetComponentsToRefresh),
            // then the per-shape update QUATAVIO_RefreshDataOperation runs.
            var listed = PresentationHelper.GetAllDorriliaObjects().Single();
            var page = listed.ShapeTag.ShapePages.Single();
            var pages = new[] { page.CurrentPageID };
            // Only the page stored on the shape is read.
            var view = quatavio.GetViewDefinitionAndResult(connection.WorkspaceId, connection.ModelId, connection.ModuleId, connection.ViewId, v => pages, default);
            var executed = new ExecutedDorriliaConnection(connection, quatavio.GetDimensionsAndMembers(connection.WorkspaceId, connection.ModelId, connection.ModuleId, default),
                view.Item1, new KeyValuePair<long[], IList<CellData>>(pages, view.Item2));
            // Dimensions are keyed by list id; Item1 is the dimension and Item2 its members.
            var region = executed.AllDimensions[page.ListID];
            var component = new ComponentViewModel(listed, connection.ToDocConnection());
            // A member's label is shown when present, else its name.
            component.ComponentDimensions.Add(new ComponentDimensionViewModel(new DimensionViewModel(new ModelDimension { Id = page.ListID, Name = region.Item1.Name,
                DefaultItemId = page.CurrentPageID, ListItems = region.Item2.Select(m => new ModelDimensionListItem { Key = m.ID, Value = m.Label ?? m.Name }).ToList() }), page.CurrentPageID, page.IsLocked, true));
            // The private static update is reached by reflection; the arguments must follow its
            // parameter order.
            typeof(ViewModelCommandHelper).GetMethod("QUATAVIO_UpdateShapeData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new object[] { component, executed, default(System.Threading.CancellationToken), quatavio, executed.AllDimensions, false });

            var chart = ((Shape)listed.Shape).Chart;
            // Skip(4) passes the header row; Jan is now 200 while Feb and Mar stay 135 and 150.
            Assert.Equal(new object[] { "Units", 200d, 135d, 150d }, Sheet(chart, 2, 4).Cast<object>().Skip(4));
            Assert.Equal("Region: North", chart.ChartTitle.Text);
        }

        [Fact]
        public void Chart_edited_to_another_page_member_is_rebuilt_in_its_own_shape_keeping_its_type()
        {
            var app = new Application();
            new PowerPointAddIn.PowerPointAddin(app);
            var slide = app.Presentations.Add().Slides.Add(1, PpSlideLayout.ppLayoutBlank);
            new ComponentChartBuilder(slide, ComponentType.Column).Construct(Read(true), null, null);
            // Selecting the shape makes it the one found through the active window's selection
            // below.
            slide.Shapes[1].Select();

            // EditComponent: the selected shape's component reopens the chart wizard in edit mode with the chart's own type; its pages
            // step starts on the shape's stored page, the user picks South, and Update builds with the wizard's builder on that shape.
            var selected = PresentationHelper.GetAllDorriliaObjects().Single(o => o.ShapeName == app.ActiveWindow.Selection.ShapeRange[1].Name);
            var chartType = ((Shape)selected.Shape).Chart.ChartType;
            var request = Read(true, South);
            request.OriginalTitle = selected.ShapeTag.OriginalTitle;
            request.IsAutoTitle = selected.ShapeTag.AutoTitle;
            // Passing the selected component makes the builder work on that shape instead of
            // adding one; the chart's own type is kept through OriginalChartType.
            new ComponentChartBuilder(app.ActiveWindow.View.Slide, chartType.ToComponentType()) { OriginalChartType = chartType }.Construct(request, selected, null);

            // Single proves no second shape was added.
            var chart = slide.Shapes.Cast<Shape>().Single().Chart;
            Assert.Equal(XlChartType.xlColumnClustered, chart.ChartType);
            // South's values replace North's: 80, 95, 110.
            Assert.Equal(new object[] { "Units", 80d, 95d, 110d }, Sheet(chart, 2, 4).Cast<object>().Skip(4));
            Assert.Equal("Region: South", chart.ChartTitle.Text);
            Assert.Equal(South, PresentationHelper.GetAllDorriliaObjects().Single().ShapeTag.ShapePages.Single().CurrentPageID);
        }
    }
}
