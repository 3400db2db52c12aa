/*
 * Refreshes the data-linked shapes (charts, tables, text boxes) on PowerPoint slides from a data
 * service and reports progress in a dialog. The public entry point runs in a fixed order: it
 * gathers view results for every component, checks that each one found data, updates each shape's
 * content, and then writes the chosen pages back into each shape's tag. View results are cached
 * per connection id in the shared viewData dictionary, keyed by the set of selected page ids, so
 * components with the same connection and page selection share one fetch. All failures are caught
 * at the entry point, logged and shown to the user.
 */
using Dorrilia.Office.AddIn.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Forms;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh;
using Dorrilia.Office.AddIn.Views;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Services;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Plugins.Data.Models;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Dorrilia.Office.AddIn.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.Office.Resources;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.PowerPointAddIn.BL.Helpers
{
    public static class ViewModelCommandHelper
    {
        /// <summary>
        /// One static logger shared by every call into this helper.
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<LoggingProxy>().Create();

        /// <summary>
        /// Syncs the shape's stored page records with the component's current selections, then
        /// rewrites the serialised tag on the PowerPoint shape so the selections persist in the
        /// file.
        /// </summary>
        private static void RecordComponentDimensions(ComponentViewModel component)
        {
            // Ensure the component has the list ID of the form inside
            foreach (var dimension in component.ComponentDimensions.Where(a => a.IsApplicable))
            {
                // SingleOrDefault throws if the tag already holds two pages with the same ListID,
                // so each list must appear at most once.
                var existingRecords = component.ShapeTag.ShapePages.SingleOrDefault(a => a.ListID == dimension.ModelDimension.ListId);

                if (existingRecords == null)
                {
                    // A dimension with no stored page gets a new unlocked record; pages for
                    // dimensions that are not applicable are left as they are.
                    existingRecords = new DorriliaShapePage
                    {
                        IsLocked = false
                    };
                    component.ShapeTag.ShapePages.Add(existingRecords);
                }

                existingRecords.ListID = dimension.ModelDimension.ListId;
                existingRecords.CurrentPageID = dimension.SelectedItemId;
            }

            (component.Shape as Shape).Tags.Delete("Dorrilia_Linked_Chart");
            (component.Shape as Shape).Tags.Add("Dorrilia_Linked_Chart", SerialisationHelper.SerialiseToXml(component.ShapeTag));
        }

        /// <summary>
        /// Builds a data table from the cached results for this component's selected pages, applies
        /// filtering by shape type, and hands it to the matching builder. A null connection makes
        /// this a no-op, and any shape that is not a chart, table or text box throws.
        /// </summary>
        private static void QUATAVIO_UpdateShapeData(ComponentViewModel component, ExecutedDorriliaConnection executedDorriliaConnection,
            CancellationToken token, QUATAVIOService quatavio, Dictionary<long, (Dimension mainDim, List<IDimensionMetaData> hiddenDimensionMetaData)> allMembers = null, bool multipleChartCount = false)
        {
            if (executedDorriliaConnection != null)
            {
                var isChart = component.ShapeType == MsoShapeType.msoChart;
                var isTable = component.ShapeType == MsoShapeType.msoTable;

                // Hidden dimension id arrays are copied out of the tag; they are only applied when
                // the shape is a table.
                var hiddenDim = new List<long[]>();
                component.ShapeTag.HiddenDimensions.ToList().ForEach(x => hiddenDim.Add(x.Ids));

                var connection = executedDorriliaConnection.Connection.ToDocConnection(); 

                // Only applicable dimensions take part, and their order decides the order of the
                // page-id key used to look up cached results.
                var mappedData = component.ComponentDimensions
                                          .Where(a => a.IsApplicable)
                                          .Select(a => a.Convert()).ToArray();

                // Update the pages used
                var pageIdsToRead = mappedData.Select(x => x.SelectedItemId).ToArray();

                // The indexer on Results expects that these page ids were fetched earlier by
                // QUATAVIO_GetComponentsToRefresh with the same order.
                var data = ConnectionHelper.BuildViewDataTable(executedDorriliaConnection.Results[pageIdsToRead],
                                                               executedDorriliaConnection.AllDimensions,
                                                               executedDorriliaConnection.ViewDefinition, quatavio, token,
                                                               connection, allMembers);

                if (isTable) QUATAVIOViewDataTableHelper.RemoveHiddenDimensions(data, hiddenDim);

                // Charts drop totals and non-numeric values before building, so only plain numeric
                // series reach the chart builder.
                if (isChart)
                {
                    QUATAVIOViewDataTableHelper.RemoveTotals(data, executedDorriliaConnection.ViewDefinition, executedDorriliaConnection.AllDimensions);
                    QUATAVIOViewDataTableHelper.RemoveNonNumeric(data, executedDorriliaConnection.ViewDefinition, executedDorriliaConnection.AllDimensions);
                }

                var builder = ComponentBuilderFactory.GetBuilder(component.ShapeType,
                                                                 component.Shape as Shape,
                                                                 PowerPointAddin.DocumentModel.DataModel);
                if (isChart)
                {
                    // Throws only when neither axis has a list; one list on either axis is enough
                    // to continue.
                    if (data.NumberOfListsOnColumns <= 0 && data.NumberOfListsOnRows <= 0)
                    {
                        throw new InvalidOperationException(
                            "Chart not updated - Dorrilia view must have 1 list on each axis");
                    }

                    // These flags tell the builder whether the connection's module id is one of
                    // the dimensions on the column axis or on the row axis.
                    var isListOnColumns = executedDorriliaConnection.ViewDefinition.Definition.ColumnAxis.DimensionIDs
                                                                   .Contains(executedDorriliaConnection.Connection.ModuleId);
                    var isListOnRows = executedDorriliaConnection.ViewDefinition.Definition.RowAxis.DimensionIDs
                                                                .Contains(executedDorriliaConnection.Connection.ModuleId);

                    var constructRequest = new BuilderConstructRequest(data, mappedData, isListOnColumns, isListOnRows)
                    {
                        OriginalTitle = component.ShapeTag.OriginalTitle,
                        IsAutoTitle = component.ShapeTag.AutoTitle,
                        IsMultipleChartRefresh = multipleChartCount
                    };

                    builder.Refresh(constructRequest);

                    // Waits one second after each chart refresh before returning.
                    Thread.Sleep(1000);
                    return;
                }

                if (isTable)
                {
                    // Tables are built without the axis flags, so both are passed as false.
                    var constructRequest = new BuilderConstructRequest(data, mappedData, false, false);

                    builder.Refresh(constructRequest);
                    return;
                }

                if (component.ShapeType == MsoShapeType.msoTextBox)
                {
                    // Text boxes are filled from the template stored in the shape's tag.
                    var constructRequest = new BuilderConstructTextRequest(data, mappedData, 
                        component.ShapeTag.Tag.TextboxTemplate, null, null);

                    builder.Refresh(constructRequest);
                    return;
                }

                throw new InvalidOperationException("Unsupported object type encountered!");
            }
        }

        /// <summary>
        /// Updates every component in two passes, first all non-chart shapes and then all charts,
        /// advancing the progress counter once for each shape handled. Afterwards it closes an
        /// Excel process if the refresh started exactly one new one.
        /// </summary>
        private static void QUATAVIO_UpdateComponents(Dictionary<ComponentViewModel, ExecutedDorriliaConnection> refreshComponents,
                                                 ref int totalProgress, int numberOfComponents, int incrementAmount, ProgressDialog progressDialog,
                                                 QUATAVIOService quatavio, CancellationToken token, Dictionary<int, ExecutedDorriliaConnection> viewData)
        {
            // Find any charts and ensure they are at the end of the refresh.
            var currentComponent = 0;

            // Sorts by the shape type's enum name in descending order; the loops below then split
            // the list into non-charts and charts, keeping that order within each group.
            var orderedComponents = refreshComponents.OrderByDescending(x => x.Key.ShapeType.ToString()).ToList();

            // Get currently existing excel instances
            var startingExcelProcesses = Process.GetProcessesByName("EXCEL");
            // Excel process ids are recorded before any refresh so that processes opened during
            // the refresh can be told apart from ones the user already had.
            var startingExcelProcessIds = startingExcelProcesses.Select(x => x.Id);
            var hasExcelOpen = startingExcelProcesses.Any();

            // Update all pure data components first
            foreach (var nonChartComponent in orderedComponents.Where(x => x.Key.ShapeType != MsoShapeType.msoChart))
            {
                // The last number in the message counts components still to go, e.g. with 5
                // components the first shows 4 and the last shows 0.
                progressDialog.UpdateProgress(totalProgress,
                    string.Format(LocalisedResource.ProgressRefreshingSingleComponent, nonChartComponent.Key.Name, nonChartComponent.Key.SlideNumber, numberOfComponents - currentComponent - 1),
                    NotificationTypes.Information);

                QUATAVIO_UpdateShapeData(nonChartComponent.Key, nonChartComponent.Value, token, quatavio, viewData[nonChartComponent.Key.ConnectionsDetails.Id].AllDimensions);

                // Ensure the component has the list ID of the form inside
                RecordComponentDimensions(nonChartComponent.Key);

                totalProgress += incrementAmount;
                currentComponent++;
            }

            // Update all existing charts
            var charts = orderedComponents.Where(x => x.Key.ShapeType == MsoShapeType.msoChart).ToList();

            for (var i = 0; i < charts.Count; i++)
            {
                var chart = charts.ToList()[i];

                progressDialog.UpdateProgress(totalProgress,
                    string.Format(LocalisedResource.ProgressRefreshingSingleComponent, chart.Key.Name, chart.Key.SlideNumber, numberOfComponents - currentComponent - 1),
                    NotificationTypes.Information);

                // Skip the newer chart types that cannot be refreshed
                var multipleChartCount = (chart.Key.Shape as Shape)?.Chart;
                // Charts whose type is xlTreemap or later in the enum are skipped; they get no
                // progress increment and their tag is not rewritten.
                if (multipleChartCount != null)
                {
                    if (multipleChartCount.ChartType >= Microsoft.Office.Core.XlChartType.xlTreemap)
                    {
                        continue;
                    }
                }

                // True only when no Excel was open at the start, there is more than one chart, and
                // this is not the last chart; with 3 charts and no Excel open the values are true,
                // true, false.
                var hasMultipleChartCount = !hasExcelOpen && charts.Count > 1 && i < charts.Count - 1;

                QUATAVIO_UpdateShapeData(chart.Key, chart.Value, token, quatavio, viewData[chart.Key.ConnectionsDetails.Id].AllDimensions, hasMultipleChartCount);

                // Ensure the component has the list ID of the form inside
                RecordComponentDimensions(chart.Key);

                totalProgress += incrementAmount;
                currentComponent++;
            }

            // Get current Excel instances - and close any that were created during the process
            var excelToClose = Process.GetProcessesByName("EXCEL").Where(x => !startingExcelProcessIds.Contains(x.Id)).ToList();
            // Only a single new Excel process is killed; none or several are left running. Errors
            // while killing are written to the console and do not stop the refresh.
            if(excelToClose.Count == 1)
            {
                try
                {
                    excelToClose[0].Kill();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception x)
                {
                    Console.WriteLine(x);
                }
            }
        }

        /// <summary>
        /// Returns false and shows a warning when any component has no executed connection,
        /// otherwise returns true.
        /// </summary>
        private static bool QUATAVIO_ValidateComponents(Dictionary<ComponentViewModel, ExecutedDorriliaConnection> refreshComponents)
        {
            if (refreshComponents.Values.Any(q => q == null))
            {
                // The message lists each affected connection name once; a name already in the text
                // is not added again.
                var sb = new System.Text.StringBuilder(LocalisedResource.UnsuitableDataDetected);

                // Find out which source connection(s) have a problem
                foreach (var connection in refreshComponents
                    .Where(c => c.Value == null)
                    .Select(c => PowerPointAddin.DocumentModel.DataModel.Connections
                                        .FirstOrDefault(q => q.Id == c.Key.ConnectionsDetails.Id))
                    .Where(connection => connection != null)
                    .Where(connection => !sb.ToString().Contains(connection.Connection)))
                {
                    // Each name is followed by ", ", and the trailing comma and space are trimmed
                    // before the dialog is shown.
                    sb.AppendFormat("{0}, ", connection.Connection);
                }

                // Trim the last trailing comma for output
                OLDMessageDialog.Show(sb.ToString().TrimEnd(new[] { ' ', ',' }),
                    LocalisedResource.RefreshCannotProceed,
                    MessageBoxButtons.OK, NotificationTypes.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get every component to refresh - can only be done from one route due to a single request executing results storage.
        /// All unique requests and results are stored in a dictionary.
        /// </summary>
        /// <param name="models">Models that hold QUATAVIO components</param>
        /// <param name="progressDialog">Progress dialog</param>
        /// <param name="totalProgress">Total progress thus far</param>
        /// <param name="numberOfComponents">Total number of components</param>
        /// <param name="incrementAmount">Amount to increment by</param>
        /// <returns>All components to refresh with corresponding view of data</returns>
        private static Dictionary<ComponentViewModel, ExecutedDorriliaConnection> QUATAVIO_GetComponentsToRefresh(ObservableCollection<DorriliaModelViewModel> models, ProgressDialog progressDialog, ref int totalProgress, int numberOfComponents, int incrementAmount, IService service, Dictionary<int, ExecutedDorriliaConnection> viewData)
        {
            // The service is cast to the concrete service type, which does the fetching below.
            var quatavio = service as QUATAVIOService;

            var refreshComponents = new Dictionary<ComponentViewModel, ExecutedDorriliaConnection>();

            var currentComponent = 0;
            // Execute current view and pages combo and store all view data
            foreach (var model in models)
            {
                foreach (var component in model.Components)
                {
                    progressDialog.UpdateProgress(totalProgress,
                        string.Format(LocalisedResource.ProgressRefreshingObtainingData, component.Name, component.SlideNumber, numberOfComponents - currentComponent - 1),
                        NotificationTypes.Information);

                    // Connection details are stored as strings; the Guid.Parse and long.Parse
                    // calls below throw a FormatException if any id is not in the expected form.
                    var request = new GetViewSpecificPagesRequest
                    {
                        CustomerId = component.ConnectionsDetails.CustomerId,
                        ModelId = component.ConnectionsDetails.ModelId,
                        ModuleId = component.ConnectionsDetails.ModuleId,
                        ViewId = component.ConnectionsDetails.ViewId,
                        WorkspaceId = component.ConnectionsDetails.WorkspaceId,
                        RequestedPageIds = new List<long>()
                    };

                    // Page ids are collected from applicable dimensions in their existing order,
                    // matching the key built later in QUATAVIO_UpdateShapeData.
                    component.ComponentDimensions.ToList().Where(a => a.IsApplicable).ToList().ForEach(a => request.RequestedPageIds.Add(a.SelectedItemId));
                    // Components with the same connection id share this one
                    // ExecutedDorriliaConnection object, so results added here are visible to all
                    // of them.
                    var executedConnection = viewData[component.ConnectionsDetails.Id];

                    var pageIds = request.RequestedPageIds.ToArray();

                    // A fetch happens only for a page combination not yet cached; each fetch
                    // replaces the connection's ViewDefinition with the latest one returned.
                    if (!executedConnection.Results.ContainsKey(pageIds))
                    {
                        // This fetch uses CancellationToken.None, so the caller's token does not
                        // cancel it.
                        var viewNPages = quatavio.GetViewDefinitionAndResult(Guid.Parse(request.WorkspaceId), Guid.Parse(request.ModelId),
                                                                        long.Parse(request.ModuleId), long.Parse(request.ViewId),
                                                                        viewDef => request.RequestedPageIds, CancellationToken.None);

                        executedConnection.ViewDefinition = viewNPages.Item1;
                        executedConnection.Results.Add(pageIds, viewNPages.Item2);
                    }

                    // Adding the same component twice would throw, as dictionary keys must be
                    // unique.
                    refreshComponents.Add(component, executedConnection);

                    // Both the dialog's own counter and the local total advance, so gathering data
                    // fills roughly the first half of the bar.
                    progressDialog.IncrementProgress();
                    totalProgress += incrementAmount;
                    currentComponent++;
                }
            }

            return refreshComponents;
        }

        /// <summary>
        /// Entry point for a full refresh. Fetches data, validates it, updates all shapes, then
        /// commits the document model; any exception along the way is logged and shown in a dialog
        /// instead of being rethrown.
        /// </summary>
        public static void QUATAVIO_RefreshDataOperation(IService service, ObservableCollection<DorriliaModelViewModel> models,
                                                    ProgressDialog progressDialog, Dictionary<int, ExecutedDorriliaConnection> viewData,
                                                    QUATAVIOService quatavio, CancellationToken token)
        {
            // Only service, models and progressDialog are checked here; viewData and quatavio are
            // used later without a check.
            ValidationHelper.ValidateParametersNotNull(service, models, progressDialog);

            var elapsedTime = new Stopwatch();
            elapsedTime.Start();

            try
            {
                var numberOfComponents = models.SelectMany(a => a.Components).Count();
                // Each phase advances by half of an equal share of 100; e.g. 3 components give
                // 100/3 = 33, then 33/2 = 16 per step, reaching 96 after both phases. With zero
                // components the division throws and the catch below reports it.
                var incrementAmount = (100 / numberOfComponents) / 2;
                var totalProgress = 0;
                progressDialog.SetIncrementAmount(incrementAmount);

                // Get each component and it's respective view data
                var refreshComponents = QUATAVIO_GetComponentsToRefresh(models, progressDialog, ref totalProgress, numberOfComponents, incrementAmount, service, viewData);

                // Validate the components - these will never be null unless spatial data is detected.
                // This is a caveat for speed in refreshing formulas
                if (!QUATAVIO_ValidateComponents(refreshComponents))
                {
                    return;
                }

                // The refresh date is set once validation passes, before any shape is changed.
                PowerPointAddin.DocumentModel.DataModel.LastRefreshedDate = DateTimeOffset.Now;

                // Update each component with the correct view of data
                QUATAVIO_UpdateComponents(refreshComponents, ref totalProgress, numberOfComponents, incrementAmount, progressDialog, quatavio, token, viewData);

                // Progress is set to 99 and then 100 explicitly, because integer rounding of the
                // step size leaves the total short of 100.
                progressDialog.UpdateProgress(99, LocalisedResource.ProgressRefreshComplete, NotificationTypes.Information);
                Thread.Sleep(500);
                progressDialog.UpdateProgress(100, LocalisedResource.ProgressRefreshComplete, NotificationTypes.Information);
                // Changes are committed only on this success path; an early return or an exception
                // skips the commit.
                PowerPointAddin.DocumentModel.CommitChanges();
            }
            catch (Exception e)
            {
                _log.Error(e.Message, e);
                ExceptionMessageDialog.Show(e);
            }
            finally
            {
                elapsedTime.Stop();
            }
        }
    }
}
