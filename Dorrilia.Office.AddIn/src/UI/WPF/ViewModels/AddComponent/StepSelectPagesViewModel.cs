/*
 * Runs the page-selection step of the add-component wizard: it loads a view's page dimensions and
 * a data preview from the service in the background, checks that the view suits the wizard type,
 * and tracks which rows and columns the user hides. Activating the step starts the dimensions
 * worker. Its completion checks the result, publishes ViewDimensions and calls
 * SelectedDimensionChanged. That call starts the metadata worker and the preview worker. Both
 * workers re-read the view definition with the current page selections. The cached connection data
 * keyed by connection id is shared by all these paths, and the preview path expects an entry to
 * exist for the active connection.
 */
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Classes.Connections;
using Dorrilia.Office.AddIn.Helpers;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.Converters;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.Models;
using Dorrilia.Office.BusinessLibrary.Data;
using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Data.Services;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Events;
using Dorrilia.Office.Resources;
using Dorrilia.Office.Utilities.Exceptions;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Logging;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.WPF.UI.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using QuatavioDimensionMember = Dorrilia.Plugins.Data.Quatavio.Models.DimensionMember;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public partial class StepSelectPagesViewModel : WizardStepViewModel
    {
        /// <summary>
        /// One logger is created here and shared by every instance of this view model.
        /// </summary>
        static StepSelectPagesViewModel()
        {
            _log = new LoggingFactory<StepSelectPagesViewModel>().Create();
        }

        /// <summary>
        /// Chains to the five-argument constructor and then sets WizardType, so the setter's Table
        /// rule runs after the shared initialisation.
        /// </summary>
        public StepSelectPagesViewModel(IDorriliaDataSource dataSource, WizardStepViewModelRequest wizardStepRequest,
            Func<ConnectionViewModel> activeConnectionGetter, DorriliaObject selectedObject,
            ComponentType componentType, WizardType wizardType)
            : this(dataSource, wizardStepRequest, activeConnectionGetter, selectedObject, componentType)
        {
            WizardType = wizardType;
        }

        /// <summary>
        /// Setting Table turns on CanHideDimensions, but no value turns it back off. This setter
        /// raises no change notification of its own.
        /// </summary>
        public WizardType WizardType
        {
            get => wizardType;
            set
            {
                wizardType = value;
                if (wizardType == WizardType.Table)
                {
                    CanHideDimensions = true;
                }
            }
        }

        /// <summary>
        /// True when rows and columns may be hidden from the preview; the WizardType setter turns
        /// it on for Table wizards.
        /// </summary>
        public bool CanHideDimensions
        {
            get => canHideDimensions;
            set
            {
                canHideDimensions = value;
                OnPropertyChanged(nameof(CanHideDimensions));
            }
        }

        /// <summary>
        /// True when the preview has exactly one list on rows and one on columns;
        /// GetDataPreviewAsync uses it to choose the hide tooltip.
        /// </summary>
        public bool IsSingleDimensionView
        {
            get => isSingleDimensionView;
            set
            {
                isSingleDimensionView = value;
                OnPropertyChanged(nameof(IsSingleDimensionView));
            }
        }

        /// <summary>
        /// Raised when a cell in the current preview grid is selected;
        /// PreviewViewModel_OnCellSelected relays the grid's own event here.
        /// </summary>
        public event Action<SelectedCellDetailsViewModel> OnCellSelected;

        public string InformationMessageText
        {
            get => _informationMessageText;
            set
            {
                _informationMessageText = value;
                OnPropertyChanged(nameof(InformationMessageText));
            }
        }

        public bool IsInformationDisplayed
        {
            get => _isInformationDisplayed;
            set
            {
                _isInformationDisplayed = value;
                OnPropertyChanged(nameof(IsInformationDisplayed));
            }
        }

        public ObservableCollection<SyncDimensionViewModel> ViewDimensions
        {
            get => _viewDimensions;
            set
            {
                _viewDimensions = value;
                OnPropertyChanged(nameof(ViewDimensions));
            }
        }

        public DataPreviewGridViewModel PreviewViewModel
        {
            get => _previewViewModel;
            set
            {
                _previewViewModel = value;
                OnPropertyChanged(nameof(PreviewViewModel));
            }
        }

        public bool IsLoadingPreview
        {
            get => _isLoadingPreview;
            set
            {
                _isLoadingPreview = value;
                OnPropertyChanged(nameof(IsLoadingPreview));
            }
        }

        public bool IsLoadingDimensions
        {
            get => _isLoadingDimensions;
            set
            {
                _isLoadingDimensions = value;
                OnPropertyChanged(nameof(IsLoadingDimensions));
            }
        }

        /// <summary>
        /// Set by the parameterless RefreshPreview when the grid's hidden set differs from
        /// HiddenDimensions, and cleared at the start of each preview load.
        /// </summary>
        public bool HiddenEntitiesUpdated
        {
            get => hiddenEntitiesUpdated;
            set
            {
                hiddenEntitiesUpdated = value;

                OnPropertyChanged(nameof(HiddenEntitiesUpdated));
            }
        }

        public string InfoText
        {
            get => _infoText;
            set
            {
                _infoText = value;
                OnPropertyChanged(nameof(InfoText));
            }
        }

        public string HideDataToolTip
        {
            get => _hideDataToolTip;
            set
            {
                _hideDataToolTip = value;
                OnPropertyChanged(nameof(HideDataToolTip));
            }
        }

        public NotificationTypes InfoIcon
        {
            get => infoIcon;
            set
            {
                infoIcon = value;
                OnPropertyChanged(nameof(InfoIcon));
            }
        }

        /// <summary>
        /// Gates the preview worker: while false, its DoWork sets no result, so the completion
        /// handler returns without replacing the preview.
        /// </summary>
        public bool CanRunSelectDimensionChanged
        {
            get => _canRunSelectDimensionChanged;
            set
            {
                _canRunSelectDimensionChanged = value;
                OnPropertyChanged(nameof(CanRunSelectDimensionChanged));
            }
        }

        public bool AllowEditing
        {
            get => allowEditing;
            set
            {
                allowEditing = value;
                OnPropertyChanged(nameof(AllowEditing));
            }
        }

        /// <summary>
        /// Reloads the preview only when the ids the grid reports as hidden differ from
        /// HiddenDimensions. If the counts match, the flag is set per entry and the loop stops at
        /// the first entry whose id is missing from hiddenEntities. For example, HiddenDimensions
        /// {[5],[7]} against hiddenEntities {5,9} gives false for 5 and true for 7. If both are
        /// empty, the loop never runs and the flag keeps its last value.
        /// </summary>
        public void RefreshPreview()
        {
            if (HiddenDimensions.Count == hiddenEntities.Count)
            {
                foreach (long[] knownDimension in HiddenDimensions)
                {
                    HiddenEntitiesUpdated = hiddenEntities.All(check => check != knownDimension[0]);
                    if (HiddenEntitiesUpdated)
                    {
                        break;
                    }
                }
            }
            else
            {
                HiddenEntitiesUpdated = true;
            }

            if (HiddenEntitiesUpdated)
            {
                RefreshPreview(hiddenEntities);
            }
        }

        /// <summary>
        /// Replaces HiddenDimensions with one single-element id array per hidden item, then starts
        /// a new metadata and preview load.
        /// </summary>
        public void RefreshPreview(IList<long> hiddenItems)
        {
            _log.Info($"Selected rows or columns have Changed. 'IsLoadingPreview' state: {IsLoadingPreview}");
            HiddenDimensions.Clear();
            foreach (long hiddenItem in hiddenItems)
            {
                HiddenDimensions.Add(new[] { hiddenItem });
            }

            SelectedDimensionChanged();
        }

        public async Task<DataPreviewGridViewModel> LoadDimensions()
        {
            _log.Info($"Loading dimensions asynchronously.");
            DataPreviewGridViewModel response = null;
            IsLoading = true;
            IsLoadingPreview = true;
            // Passing true copies each view dimension's lock state back onto the matching shape
            // pages before the preview is fetched.
            SetLockedDimensions(true);
            InfoIcon = NotificationTypes.Success;
            InfoText = LocalisedResource.PageSelectionLoadingPreviewData;

            // GetDataPreviewAsync blocks on service calls, so it runs on the thread pool here. The
            // captured response is read only after the await completes.
            await Task.Run(() =>
            {
                response = GetDataPreviewAsync(ViewDimensions);
            });

            IsLoading = false;
            IsLoadingPreview = false;

            return response;
        }

        /// <summary>
        /// Creates the three workers and wires their handlers; StepActivated and
        /// SelectedDimensionChanged call RunWorkerAsync on them, so this must run before either of
        /// those.
        /// </summary>
        private void
            InitializeBackgroundWorkers() //function to work  behind the scenes to load the table while allowing to continue working
        {
            dimensionsWorker = new BackgroundWorker();
            dataPreviewWorker = new BackgroundWorker();
            metaDataWorker = new BackgroundWorker();
            dimensionsWorker.DoWork += (sender, e) =>
            {
                _log.Info("Starting background process to get view dimensions");
                ViewDimensionsReturnObject result = GetViewDimensions();
                e.Result = result;
            };
            // Validates the fetched dimensions in order and stops at the first failed check, each
            // time showing a message and disabling Next. The checks are: no result or an error, no
            // members, an unsuitable chart view, nested chart axes, and page ids that do not match
            // the selected shape.
            dimensionsWorker.RunWorkerCompleted += (sender, e) =>
            {
                InfoIcon = NotificationTypes.Success;
                IsLoading = false;
                IsLoadingDimensions = false;
                // A null result also covers a service that is not the expected type, since the
                // fetch returns null in that case; the error message is used when there is one,
                // otherwise the empty-view text.
                if (e.Error != null || e.Result == null)
                {
                    _log.Info("Failed to get result data when loading dimensions");
                    InfoIcon = NotificationTypes.Error;
                    InfoText = e.Error?.Message ?? LocalisedResource.EmptyView;
                    IsInformationDisplayed = true;
                    IsNextDisabled = true;
                    return;
                }

                ViewDimensionsReturnObject receivedData = (ViewDimensionsReturnObject)e.Result;

                ViewDimensionsDefinition = receivedData;
                ObservableCollection<SyncDimensionViewModel> view = receivedData.Dimensions;

                // An empty collection passes this check; the view is rejected only when it is
                // null, or when it has dimensions and every one of them has no list items.
                if (view == null || (view.Count > 0 && view.All(synchModel => synchModel.ListItems.Count == 0)))
                {
                    //There isn't any data for this view.
                    _log.Info("Get Page Data task completed, No dimensions are available");
                    InfoText = LocalisedResource.EmptyView;
                    InfoIcon = NotificationTypes.Warning;
                    IsInformationDisplayed = true;
                    IsNextDisabled = true;
                    return;
                }

                if (WizardType == WizardType.Chart)
                {
                    // Chart wizards need labels on both axes, and neither axis may consist only of
                    // aggregates. The aggregate flags are nullable, so only an explicit true
                    // counts.
                    if (ViewDimensionsDefinition.RowLabelCount == 0
                        || ViewDimensionsDefinition.ColumnLabelCount == 0
                        || (ViewDimensionsDefinition.AreAllValuesOnColumnAggregates.HasValue
                            && ViewDimensionsDefinition.AreAllValuesOnColumnAggregates.Value)
                        || (ViewDimensionsDefinition.AreAllValuesOnRowAggregates.HasValue
                            && ViewDimensionsDefinition.AreAllValuesOnRowAggregates.Value))
                    {
                        string exceptionMessage = "";
                        if ((ViewDimensionsDefinition.AreAllValuesOnColumnAggregates.HasValue
                             && ViewDimensionsDefinition.AreAllValuesOnColumnAggregates.Value)
                            || (ViewDimensionsDefinition.AreAllValuesOnRowAggregates.HasValue
                                && ViewDimensionsDefinition.AreAllValuesOnRowAggregates.Value))
                        {
                            exceptionMessage =
                                "One Or more dimensions consists of only Aggregates. Aggregates are not supported in Charts.";
                        }

                        _log.Info($"Get Page Data task completed, No data is available {exceptionMessage}");
                        InfoText = LocalisedResource.EmptyView + Environment.NewLine + exceptionMessage;
                        InfoIcon = NotificationTypes.Warning;
                        IsInformationDisplayed = true;
                        IsNextDisabled = true;
                        return;
                    }
                }

                if (WizardType == WizardType.Chart)
                {
                    // Charts reject an axis with more than one dimension; the nested counts are
                    // the number of dimension ids on each axis.
                    if (receivedData.ColNestedCount > 1 || receivedData.RowNestedCount > 1)
                    {
                        _log.Info(
                            "Get Page Data task completed, Nesting count invalid for Chart wizard");
                        InfoText = "Charts do not support views with nested hierarchies.";
                        IsInformationDisplayed = true;
                        InfoIcon = NotificationTypes.Warning;
                        IsNextDisabled = true;
                        return;
                    }
                }

                // When an existing shape is being edited, its stored pages must still match the
                // view. The counts must agree, and the comparer must accept the stored ListIDs
                // against the new dimension ids, or Next stays disabled.
                if (_selectedObject != null)
                {
                    IEnumerable<long> existingPageIdsAsTag = _selectedObject.ShapeTag.ShapePages.ToList()
                        .Select(x => x.ListID);
                    TimeSensitiveSelectedPagesEqualityComparer comparisonClass =
                        new TimeSensitiveSelectedPagesEqualityComparer();
                    long[] newPageIds = view.Select(p => p.Id).ToArray();

                    if (view.Count() != existingPageIdsAsTag.Count() ||
                        !comparisonClass.Equals(existingPageIdsAsTag.ToArray(), newPageIds))
                    {
                        _log.Info(
                            "Get Page Data task completed, Dimension Mismatch");
                        InfoText = "Cannot Proceed Page data differs from the expected view data";
                        IsInformationDisplayed = true;
                        InfoIcon = NotificationTypes.Warning;
                        IsNextDisabled = true;
                        return;
                    }
                }

                ViewDimensions = view;
                _log.Info(
                    "Get Page Data task completed, now selecting dimension to load preview data.");
                // Snapshots each dimension with its current selected item, so OriginalDimensions
                // keeps the selections as loaded while ViewDimensions changes with the user.
                OriginalDimensions = ViewDimensions.Select(s =>
                        new SyncDimensionViewModel(s, s.SelectedItemId))
                    .ToList();
                SelectedDimensionChanged();
            };

            // Refreshes the cached view definition using each dimension's current SelectedItemId
            // as the locked page, so later data requests use the pages the user picked. Nothing is
            // fetched when the connection has no cache entry.
            metaDataWorker.DoWork += (sender, e) =>
            {
                _log.Info("Starting background process to get preview data");
                if (CachedConnectionData.ContainsKey(ActiveConnection.Id))
                {
                    IsLoading = true;
                    IEnumerable<long> lockedPagesIds = ViewDimensions.Select(c => c.SelectedItemId);

                    //Required to update as value could have changed by user
                    Guid workspaceId = Guid.Parse(ActiveConnection.WorkspaceId);
                    Guid modelId = Guid.Parse(ActiveConnection.ModelId);
                    long viewId = long.Parse(ActiveConnection.ViewId);
                    long moduleId = long.Parse(ActiveConnection.ModuleId);
                    ViewDefinition viewDef =
                        (_service as QUATAVIOService).GetViewDefinition(workspaceId, modelId, moduleId, viewId,
                            lockedPagesIds, CancellationToken.None);
                    CachedConnectionData[ActiveConnection.Id].ViewDefinition = viewDef;
                }

                e.Result = true;
            };

            metaDataWorker.RunWorkerCompleted += (s, e) => { IsLoading = false; };
            // Repeats the metadata refresh before fetching the preview, so the preview uses a
            // definition built from the current page selections even if the metadata worker has
            // not finished.
            dataPreviewWorker.DoWork += (sender, e) =>
            {
                if (CanRunSelectDimensionChanged)
                {
                    _log.Info("Starting background process to get preview data");
                    DataPreviewGridViewModel response;
                    if (CachedConnectionData.ContainsKey(ActiveConnection.Id))
                    {
                        IEnumerable<long> lockedPagesIds =
                            ViewDimensions.Select(c => c.SelectedItemId);
                        //Required to update as value could have changed by user
                        Guid workspaceId = Guid.Parse(ActiveConnection.WorkspaceId);
                        Guid modelId = Guid.Parse(ActiveConnection.ModelId);
                        long viewId = long.Parse(ActiveConnection.ViewId);
                        long moduleId = long.Parse(ActiveConnection.ModuleId);
                        ViewDefinition viewDef =
                            (_service as QUATAVIOService).GetViewDefinition(workspaceId, modelId, moduleId, viewId,
                                lockedPagesIds, CancellationToken.None);
                        CachedConnectionData[ActiveConnection.Id].ViewDefinition = viewDef;
                    }

                    response = GetDataPreviewAsync(ViewDimensions);
                    e.Result = response;
                }
            };
            // Chooses the status text first: if either label count reaches TableLimit, the
            // truncation warning is shown, otherwise the ready text. After that, an error is
            // logged and shown in a message box, and a result is attached only when one was
            // produced.
            dataPreviewWorker.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
                IsLoadingPreview = false;
                InfoIcon = NotificationTypes.Success;
                if (ViewDimensionsDefinition.ColumnLabelCount >= TableLimit ||
                    ViewDimensionsDefinition.RowLabelCount >= TableLimit)
                {
                    IsInformationDisplayed = true;
                    InfoIcon = NotificationTypes.Information;
                    SetTruncatedWarningText();
                }
                else
                {
                    InfoIcon = NotificationTypes.Success;
                    InfoText = LocalisedResource.PageSelectionOnDataPreview;
                }


                if (e.Error != null)
                {
                    _log.Error(
                        $"The data preview background worker encountered an error: {e.Error.Message}. Consequently, the process failed to get the data preview.",
                        e.Error.InnerException);
                    Classes.DorriliaMessageBox.Show(null, "Data Preview",
                        $"Failed to generate data preview. {e.Error.Message}");
                    return;
                }

                if (e.Result == null)
                {
                    return;
                }

                DataPreviewGridViewModel result = (DataPreviewGridViewModel)e.Result;

                if (result != null)
                {
                    _log.Info(
                        "Get Preview Data task completed. All loading tasks completed");
                    PreviewViewModel = result;
                    // Subscribes to the new grid so that cell selections reach this view model's
                    // OnCellSelected subscribers.
                    PreviewViewModel.OnCellSelected +=
                        PreviewViewModel_OnCellSelected;
                }
            };
        }

        public ConnectionViewModel ActiveConnection
        {
            get => _activeConnection;
            set => _activeConnection = value;
        }

        /// <summary>
        /// On each activation, an edited connection has its cached view and connection data removed
        /// so they are fetched again. Then the step returns early if a worker is still running.
        /// Otherwise it reloads only when the dimensions are missing or belong to another
        /// connection, or when ForceRefresh is set.
        /// </summary>
        protected override void StepActivated()
        {
            base.StepActivated();
            if (ActiveConnection != null && ActiveConnection.IsEdited)
            {
                if (CachedViewData.ContainsKey(ActiveConnection.Id))
                {
                    CachedViewData.Remove(ActiveConnection.Id);
                }

                if (CachedConnectionData.ContainsKey(ActiveConnection.Id))
                {
                    CachedConnectionData.Remove(ActiveConnection.Id);
                }

                ActiveConnection.IsEdited = false;
            }

            IsInformationDisplayed = false;
            IsNextDisabled = false;
            // Clearing the grid instance makes the next preview build a fresh grid from
            // HiddenDimensions instead of reusing the old row and column selections.
            previewViewModelInstance = null;
            if (dimensionsWorker.IsBusy || dataPreviewWorker.IsBusy)
            {
                return;
            }

            int activeConnectionId = -1;
            if (ActiveConnection != null)
            {
                activeConnectionId = ActiveConnection.Id;
            }

            ActiveConnection = _activeConnectionGetter.Invoke();

            // A different connection id invalidates the loaded preview, so the skip check below
            // cannot return early because of the old connection's data.
            if (activeConnectionId != ActiveConnection.Id)
            {
                IsPreviewDataLoaded = false;
            }

            // The && terms group before ||, so a loaded preview skips the reload even when
            // ForceRefresh is set. Dimensions already loaded for this connection skip it only when
            // ForceRefresh is false.
            if (!ForceRefresh && _viewDimensions != null && _viewDimensions.Count > 0 &&
                _viewDimensions.Any(x => x.ConnectionId == ActiveConnection.Id) || IsPreviewDataLoaded)
            {
                return;
            }

            ForceRefresh = false;
            PreviewViewModel = new DataPreviewGridViewModel();
            IsLoading = true;
            IsLoadingDimensions = true;
            InfoIcon = NotificationTypes.Success;
            InfoText = LocalisedResource.PageSelectionRefreshingPreviewData;
            dimensionsWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Flips CanRunSelectDimensionChanged; turning it back on starts a load at once, so the
        /// preview catches up with selections made while it was off.
        /// </summary>
        private void TogglePreview()
        {
            CanRunSelectDimensionChanged = !CanRunSelectDimensionChanged;
            if (CanRunSelectDimensionChanged)
            {
                SelectedDimensionChanged();
            }
        }

        private void ToggleShowHide()
        {
            AllowEditing = !AllowEditing;
        }

        /// <summary>
        /// Clears HiddenDimensions and marks every row and column of the current grid as selected
        /// before reloading, so the reused grid selections show everything as well.
        /// </summary>
        private void ShowAll()
        {
            HiddenDimensions.Clear();
            //Required as when showall toggled there are no events being triggered from the other datagrids
            if (previewViewModelInstance != null)
            {
                foreach (SelectionEntity column in previewViewModelInstance.Columns)
                {
                    column.IsSelected = true;
                }

                foreach (SelectionEntity row in previewViewModelInstance.Rows)
                {
                    row.IsSelected = true;
                }
            }

            SelectedDimensionChanged();
        }

        private ViewDimensionsReturnObject GetViewDimensions()
        {
            return FetchViewDefinition_QUATAVIOClient();
        }

        /// <summary>
        /// Returns null if the service is not the expected type. When the connection is not cached,
        /// it fetches the view definition with its results and the dimensions with their members,
        /// and caches them under the connection id. It then builds one SyncDimensionViewModel per
        /// page dimension, along with axis statistics.
        /// </summary>
        private ViewDimensionsReturnObject FetchViewDefinition_QUATAVIOClient()
        {
            QUATAVIOService locService = _service as QUATAVIOService;
            if (locService == null)
            {
                return null;
            }

            CancellationTokenSource cts =
                new CancellationTokenSource();

            Guid workspaceId =
                Guid.Parse(ActiveConnection.WorkspaceId);
            Guid modelId = Guid.Parse(ActiveConnection.ModelId);
            long viewId = long.Parse(ActiveConnection.ViewId);
            long moduleId = long.Parse(ActiveConnection.ModuleId);
            Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensions = null;

            if (!CachedConnectionData.ContainsKey(ActiveConnection.Id))
            {
                // When editing a shape, the locked pages are the shape's stored CurrentPageIDs;
                // otherwise they are each page axis entry's SelectedDimensionMemberID.
                Func<ViewDefinition, IEnumerable<long>> selectLockedPages = viewDef =>
                    _selectedObject != null
                        ? _selectedObject.ShapeTag.ShapePages.ToList().Select(x => x.CurrentPageID)
                        : viewDef.Definition.PageAxis.Pages
                            .Select(p => p.SelectedDimensionMemberID).ToArray();

                Tuple<ViewDefinition, IList<CellData>> viewDefinition =
                    locService.GetViewDefinitionAndResult(
                        workspaceId,
                        modelId,
                        moduleId,
                        viewId,
                        selectLockedPages,
                        cts.Token);

                // The same selector is applied to the returned definition to record which page
                // member ids the cached results belong to.
                long[] definedLockedPages =
                    selectLockedPages(viewDefinition.Item1).ToArray();

                DorriliaConnection dims =
                    new DorriliaConnection(locService.GetPath())
                    {
                        Id = ActiveConnection.Id,
                        Name = ActiveConnection.ConnectionName,
                        WorkspaceId = Guid.Parse(ActiveConnection.WorkspaceId),
                        WorkspaceName = ActiveConnection.WorkspaceName,
                        ModelId = Guid.Parse(ActiveConnection.ModelId),
                        ModelName = ActiveConnection.ModelName,
                        ModuleId = long.Parse(ActiveConnection.ModuleId),
                        ModuleName = ActiveConnection.ModuleName,
                        ViewId = long.Parse(ActiveConnection.ViewId),
                        ViewName = ActiveConnection.ViewName
                    };
                Dictionary<long, (Dimension, List<IDimensionMetaData>)> cachedDimensionsWithMembers =
                    locService.GetDimensionsAndMembers(workspaceId, modelId, moduleId, cts.Token);
                CachedConnectionData[ActiveConnection.Id] = new ExecutedDorriliaConnection(dims,
                    cachedDimensionsWithMembers, viewDefinition.Item1,
                    new KeyValuePair<long[], IList<CellData>>(definedLockedPages, viewDefinition.Item2));

                allDimensions = cachedDimensionsWithMembers;
            }


            ExecutedDorriliaConnection data = CachedConnectionData[ActiveConnection.Id];
            ViewDimensionsReturnObject tmp = new ViewDimensionsReturnObject();
            tmp.Dimensions = new ObservableCollection<SyncDimensionViewModel>();
            IEnumerable<ModelDimension> modelDimensions =
                data.ViewDefinition.Definition.PageAxis.Pages.PageDimensionsAsModelDimensions(
                    data.AllDimensions);

            // For an existing shape, each page dimension starts on the shape page whose ListID
            // matches the dimension id. A dimension with no matching page uses the constructor
            // without a selected item.
            if (_selectedObject != null)
            {
                List<DorriliaShapePage> shapePages = _selectedObject.ShapeTag.ShapePages.ToList();
                modelDimensions.ToList().ForEach(a =>
                {
                    DorriliaShapePage page = shapePages.FirstOrDefault(s => s.ListID == a.Id);
                    tmp.Dimensions.Add(page != null
                        ? new SyncDimensionViewModel(a, page.CurrentPageID)
                        : new SyncDimensionViewModel(a));
                });
            }
            else
            {
                modelDimensions.ToList().ForEach(a =>
                    tmp.Dimensions.Add(new SyncDimensionViewModel(a, a.DefaultItemId)));
            }


            int rowLabelCount = 1;
            int colLabelCount = 1;


            rowLabelCount = data.ViewDefinition.Definition.RowAxis.DimensionMembersIDs
                .Select(w => rowLabelCount *= w.Length).Count();
            colLabelCount = data.ViewDefinition.Definition.ColumnAxis.DimensionMembersIDs
                .Select(w => colLabelCount *= w.Length).Count();
            // The nested counts are the number of dimensions on each axis, for example 2 when rows
            // nest two dimensions.
            tmp.ColNestedCount = data.ViewDefinition.Definition.ColumnAxis.DimensionIDs.Length;
            tmp.RowNestedCount = data.ViewDefinition.Definition.RowAxis.DimensionIDs.Length;

            tmp.RowLabelCount = rowLabelCount;
            tmp.ColumnLabelCount = colLabelCount;
            tmp.AreAllValuesOnColumnAggregates = false;
            tmp.AreAllValuesOnRowAggregates = false;
            tmp.RowAggregateCount = 0;
            tmp.ColumnAggregateCount = 0;
            // The data point total is the number of cells in the cached results.
            tmp.TotalNumberOfDataPoints = data.Results.Values.Count;

            //This used to determine else we show an error to the user indicating that a chart does not support aggregates
            try
            {
                // Aggregate detection runs only when each axis has exactly one dimension. It
                // counts the members shown on the axis that are aggregate members of that
                // dimension, and sets the flag when that count equals the number shown; for
                // example, 3 of 3 sets it to true.
                if (tmp.ColNestedCount == 1 && tmp.RowNestedCount == 1)
                {
                    // This lookup reads allDimensions, which holds data only when this call filled
                    // the cache. Any exception from the lookups is swallowed, which leaves both
                    // flags false as set above.
                    int aggregateRowsCount = allDimensions[data.ViewDefinition.Definition.RowAxis.DimensionIDs[0]].Item2
                        .Where(x => data.ViewDefinition.Definition.RowAxis.DimensionMembersIDs[0].Contains(x.ID))
                        .ToList()
                        .Where(x => x.GetType() == typeof(QuatavioDimensionMember))
                        .Cast<QuatavioDimensionMember>()
                        .Count(x => x.IsAggregate);
                    tmp.AreAllValuesOnRowAggregates =
                        aggregateRowsCount == data.ViewDefinition.Definition.RowAxis.DimensionMembersIDs[0].Length;

                    int aggregateColumnsCount =
                        allDimensions[data.ViewDefinition.Definition.ColumnAxis.DimensionIDs[0]].Item2
                            .Where(x => data.ViewDefinition.Definition.ColumnAxis.DimensionMembersIDs[0].Contains(x.ID))
                            .ToList()
                            .Where(x => x.GetType() == typeof(QuatavioDimensionMember))
                            .Cast<QuatavioDimensionMember>()
                            .Count(x => x.IsAggregate);
                    tmp.AreAllValuesOnColumnAggregates =
                        aggregateColumnsCount == data.ViewDefinition.Definition.ColumnAxis.DimensionMembersIDs[0].Length;
                }
            }
            catch (Exception)
            {
                //ignore
            }

            // Runs only when the dimensions were fetched in this call, so a cached connection
            // keeps the default numeric counts.
            if (allDimensions != null)
            {
                // Entries with a null dimension are treated as line-item lists. Their members are
                // cast to LineItem, and the ids of the numeric ones are collected.
                List<long[]> nids = allDimensions.Values.Where(x => x.Item1 == null).SelectMany(x => x.Item2
                    .Cast<LineItem>()
                    .Where(y => y.Format.DataType == DataType.Number)
                    .Select(z => new[] { z.ID })).ToList();
                // RemoveAll returns how many axis member-id groups were removed, so each count is
                // the number of groups whose first id is a numeric line item; for example,
                // [[10],[11],[12]] with 10 and 12 numeric gives 2.
                tmp.RowLabelNumericLineItemCount = data.ViewDefinition.Definition.RowAxis.DimensionMembersIDs.ToList()
                    .RemoveAll(x => nids.Any(y => y[0] == x[0]));
                tmp.ColumnLabelNumericLineItemCount =
                    data.ViewDefinition.Definition.ColumnAxis.DimensionMembersIDs.ToList()
                        .RemoveAll(x => nids.Any(y => y[0] == x[0]));
            }

            return tmp;
        }

        /// <summary>
        /// Runs on the calling thread and blocks on the service, which is why callers invoke it
        /// from a worker or Task.Run. It requests data for each dimension's selected page using the
        /// cached view definition. The result is turned into a view data table, filtered for the
        /// wizard type and cached with a timestamp. The grid model is then built or rebuilt from
        /// it.
        /// </summary>
        private DataPreviewGridViewModel GetDataPreviewAsync(object dimensions)
        {
            QUATAVIOService locService = _service as QUATAVIOService;
            if (locService == null)
            {
                return null;
            }

            DataTable viewData = new DataTable();
            CancellationTokenSource cts =
                new CancellationTokenSource();

            Guid workspaceId =
                Guid.Parse(ActiveConnection.WorkspaceId);
            Guid modelId = Guid.Parse(ActiveConnection.ModelId);
            long viewId = long.Parse(ActiveConnection.ViewId);
            long moduleId = long.Parse(ActiveConnection.ModuleId);
            // Both flags are cleared before any request, so a failed load leaves the preview
            // marked as not loaded.
            IsPreviewDataLoaded = false;
            HiddenEntitiesUpdated = false;
            GetViewSpecificPagesRequest request =
                new GetViewSpecificPagesRequest()
                {
                    CustomerId = ActiveConnection.CustomerId,
                    WorkspaceId = ActiveConnection.WorkspaceId,
                    ModelId = ActiveConnection.ModelId,
                    ModuleId = ActiveConnection.ModuleId,
                    ViewId = ActiveConnection.ViewId,
                    RequestedPageIds = new List<long>()
                };
            ObservableCollection<SyncDimensionViewModel> dimensionsList =
                dimensions as ObservableCollection<SyncDimensionViewModel>;

            using (new CursorOverride(null))
            {
                // A null or wrongly typed argument is logged and the request goes out with no page
                // ids.
                if (dimensionsList == null)
                {
                    _log.Info($"Selected Dimension is null. Dimensions object: {dimensions}");
                }
                else
                {
                    dimensionsList.ToList().ForEach(a => request.RequestedPageIds.Add(a.SelectedItemId));
                }

                IList<CellData> results = null;
                Dictionary<long, (Dimension, List<IDimensionMetaData>)> allDimensionsAndMembers = null;
                ViewDataTable viewDataInstance;
                // Fetch failures are logged and swallowed. They leave results null, which the
                // check below turns into an empty preview with Next disabled, not an exception.
                try
                {
                    _log.Info("Getting view for specific pages");
                    results = locService.GetViewData(request,
                        CachedConnectionData[ActiveConnection.Id].ViewDefinition,
                        cts.Token);
                    allDimensionsAndMembers = locService.GetDimensionsAndMembers(workspaceId, modelId, moduleId,
                        cts.Token);
                }
                catch (Exception e)
                {
                    string exceptionAsString = ExceptionHelper.GetFullStackTrace(e);
                    _log.Error(
                        "An error occurred in GetDataPreviewAsync - GetViewForSpecificPages(): " +
                        exceptionAsString);
                }

                if (results == null)
                {
                    _log.Info(
                        "The service result is null or empty, exiting GetDataPrevewAsnyc call.");
                    InfoIcon = NotificationTypes.Success;
                    InfoText = LocalisedResource.EmptyView;
                    IsInformationDisplayed = true;
                    IsNextDisabled = true;
                    return new DataPreviewGridViewModel();
                }

                IsNextDisabled = false;
                IsInformationDisplayed = false;

                try
                {
                    _log.Info(
                        "Parsing result to populate the data table");
                    // Hidden rows and columns are removed from the table only for Table wizards
                    // that already have a grid. On the first build, HiddenDimensions is passed to
                    // the grid constructor instead.
                    bool removeSelectedRows = previewViewModelInstance != null &&
                                              WizardType == WizardType.Table;
                    ViewDefinition viewDefinition = CachedConnectionData[ActiveConnection.Id].ViewDefinition;

                    //Create Document Connection
                    Dorrilia.Office.BusinessLibrary.Data.Models.DocumentConnection anaConnection =
                        ConnectionHelper.GenerateDocumentConnection(ActiveConnection);

                    viewDataInstance = ConnectionHelper.BuildViewDataTable(results, allDimensionsAndMembers,
                        viewDefinition, locService, cts.Token, anaConnection, null);

                    if (removeSelectedRows)
                    {
                        QUATAVIOViewDataTableHelper.RemoveHiddenDimensions(viewDataInstance, HiddenDimensions);
                    }

                    // Charts drop totals and non-numeric data. If that leaves no data rows or
                    // columns, the exception is rethrown below and reaches the worker's completion
                    // as an error.
                    if (WizardType == WizardType.Chart)
                    {
                        QUATAVIOViewDataTableHelper.RemoveTotals(viewDataInstance, viewDefinition,
                            allDimensionsAndMembers);
                        QUATAVIOViewDataTableHelper.RemoveNonNumeric(viewDataInstance, viewDefinition,
                            allDimensionsAndMembers);
                        if (viewDataInstance.NumberOfDataColumns == 0 || viewDataInstance.NumberOfDataRows == 0)
                        {
                            _log.Warn(
                                "Number Of Data Columns or Number of Data rows is 0");
                            throw new Exception(
                                "Dimensions on Axis need to be more than 0 to create a chart");
                        }
                    }

                    // Each successful table is cached under the connection id with the time it was
                    // built; a later build for the same connection overwrites the entry.
                    CachedResultDictionary[ActiveConnection.Id] =
                        new Tuple<ViewDataTable, DateTime>(viewDataInstance, DateTime.Now);
                }
                catch (Exception e)
                {
                    // Log it cos we wanna know what it is
                    string exceptionAsString = ExceptionHelper.GetFullStackTrace(e);
                    _log.Error(
                        "An error occurred in GetDataPreviewAsync - ParseResultPopulateDataTable(): " +
                        exceptionAsString);

                    // Rethrowing after logging lets the preview worker's completion show the
                    // failure to the user.
                    throw;
                }
                _log.Info(
                    "Finished parsing result to populate the data table");
                if (viewDataInstance == null)
                {
                    string message = LocalisedResource.FailedToPopulateDataTable;
                    _log.Error($"viewDataTable is null: {message}");
                    throw new InvalidOperationException(message);
                }

                // The table's truncation flag decides whether SetTruncatedWarningText shows a
                // message.
                IsInformationDisplayed = viewDataInstance.IsTruncated;
                viewData = viewDataInstance.DataTable;

                SetTruncatedWarningText();

                IsPreviewDataLoaded = true;
                // An existing grid passes its Columns and Rows selections into the new one, so
                // rows and columns the user unticked stay unticked after a page change.
                if (previewViewModelInstance != null)
                {
                    IList<SelectionEntity> updatedColumns = previewViewModelInstance.Columns;

                    IList<SelectionEntity> updatedRows = previewViewModelInstance.Rows;

                    previewViewModelInstance = new DataPreviewGridViewModel(viewData, updatedColumns,
                        updatedRows,
                        viewDataInstance.NumberOfListsOnRows, viewDataInstance.NumberOfListsOnColumns);
                }
                else
                {
                    // A fresh grid starts its hidden-id list from the first id of each
                    // HiddenDimensions entry, so the parameterless RefreshPreview compares against
                    // the same ids.
                    hiddenEntities.Clear();
                    foreach (long[] hiddenDimension in HiddenDimensions)
                    {
                        hiddenEntities.Add(hiddenDimension[0]);
                    }

                    previewViewModelInstance = new DataPreviewGridViewModel(viewData, HiddenDimensions,
                        viewDataInstance.NumberOfListsOnRows, viewDataInstance.NumberOfListsOnColumns)
                    { DataTable = viewDataInstance.DataTable };
                }

                IsSingleDimensionView = viewDataInstance.NumberOfListsOnColumns == 1 &&
                                        viewDataInstance.NumberOfListsOnRows == 1;
                HideDataToolTip = IsSingleDimensionView
                    ? string.Empty
                    : LocalisedResource.HideColumnsNotPossible;

                // The grid's HiddenEntitiesUpdated event is subscribed through the weak event
                // manager, so the grid does not keep this view model alive.
                WeakEventManager<DataPreviewGridViewModel, SelectionEntityChangedEventArgs>.AddHandler(
                    previewViewModelInstance, "HiddenEntitiesUpdated", PreviewHiddenEntitiesUpdated);
            }

            return previewViewModelInstance;
        }

        /// <summary>
        /// Keeps hiddenEntities in step with grid ticks. Walking backwards removes every copy of an
        /// id that becomes selected again, and an unticked id is appended. For example, {3} with 3
        /// ticked becomes {}, and {3} with 4 unticked becomes {3,4}.
        /// </summary>
        private void PreviewHiddenEntitiesUpdated(object sender, SelectionEntityChangedEventArgs e)
        {
            for (int i = hiddenEntities.Count - 1; i >= 0; i--)
            {
                if (hiddenEntities[i] == e.Id && e.IsSelected)
                {
                    hiddenEntities.Remove(e.Id);
                }
            }

            if (!e.IsSelected)
            {
                hiddenEntities.Add(e.Id);
            }
        }

        /// <summary>
        /// Always sets the warning icon, replacing any icon set before the call. The text is chosen
        /// by component type, but only when the information area is showing.
        /// </summary>
        private void SetTruncatedWarningText()
        {
            InfoIcon = NotificationTypes.Warning;
            if (IsInformationDisplayed)
            {
                if (_componentType == ComponentType.TextBox)
                {
                    InfoText = LocalisedResource.TruncatedText;
                }
                else if (_componentType == ComponentType.Table)
                {
                    InfoText = LocalisedResource.TruncatedTable;
                }
                else
                {
                    InfoText = LocalisedResource.TruncatedChart;
                }
            }
        }

        /// <summary>
        /// Restarts the metadata refresh when it is idle, trying to cancel a running one first. It
        /// starts the preview worker only when no preview load is under way, so a change made
        /// during a load does not start a second run.
        /// </summary>
        private void SelectedDimensionChanged()
        {
            _log.Info($"Selected Dimension Changed. 'IsLoadingPreview' state: {IsLoadingPreview}");
            try
            {
                IsPreviewDataLoaded = false;
                if (metaDataWorker.IsBusy && metaDataWorker.WorkerSupportsCancellation &&
                    !metaDataWorker.CancellationPending)
                {
                    metaDataWorker.CancelAsync();
                }

                if (!metaDataWorker.IsBusy)
                {
                    metaDataWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                _log.Error("Error getting page dimension Metadata", e);
            }

            if (!IsLoadingPreview)
            {
                IsLoading = true;
                IsLoadingPreview = true;
                SetLockedDimensions();
                InfoIcon = NotificationTypes.Success;
                InfoText = LocalisedResource.PageSelectionLoadingPreviewData;
                dataPreviewWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Matches shape pages to view dimensions by selected item id. By default it copies each
        /// page's lock flag onto the dimension; with UpdatingFromPage set, it copies the
        /// dimension's flag onto the page. It does nothing when no shape is being edited.
        /// </summary>
        private void SetLockedDimensions(bool UpdatingFromPage = false)
        {
            if (_selectedObject == null)
            {
                return;
            }

            foreach (DorriliaShapePage modelPage in _selectedObject.ShapeTag.ShapePages)
            {
                if (ViewDimensions.Any(v => v.SelectedItemId == modelPage.CurrentPageID))
                {
                    if (!UpdatingFromPage)
                    {
                        ViewDimensions.First(v => v.SelectedItemId == modelPage.CurrentPageID).IsLocked =
                            modelPage.IsLocked;
                    }
                    else
                    {
                        modelPage.IsLocked =
                            ViewDimensions.First(v => v.SelectedItemId == modelPage.CurrentPageID).IsLocked;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a cell selection from the grid to this view model's OnCellSelected subscribers,
        /// if there are any.
        /// </summary>
        private void PreviewViewModel_OnCellSelected(SelectedCellDetailsViewModel selectedCellViewModel)
        {
            if (OnCellSelected != null)
            {
                OnCellSelected.Invoke(selectedCellViewModel);
            }
        }

        /// <summary>
        /// A null collection leaves HiddenDimensions unchanged; otherwise it is replaced with each
        /// identifier's Ids array in the given order.
        /// </summary>
        public void SetHiddenDimensions(Collection<DimensionIdentifier> hiddenDimensions)
        {
            if (hiddenDimensions == null)
            {
                return;
            }

            HiddenDimensions.Clear();
            hiddenDimensions.ToList().ForEach(x =>
            {
                HiddenDimensions.Add(x.Ids);
            });
        }
    }
}
