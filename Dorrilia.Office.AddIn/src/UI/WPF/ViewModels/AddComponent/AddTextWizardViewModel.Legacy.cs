/*
 * Drives the wizard that adds or edits a text component, putting a text-template step after the
 * base wizard's page-selection step. Moving forward from page selection loads or reuses the data
 * preview grid and gives it to the template step. When editing, or when the template step has
 * injected data, it also rebuilds the editor's FlowDocument from a builder request. Cell
 * selections from the preview are forwarded into the template step while that step is active, and
 * the handler is detached again on moving back. The final builder request takes its template text
 * either from the edited shape's saved tag or from the editor preview.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows.Documents;
using Dorrilia.Extensions.ProxyResolver;
using Dorrilia.FeatureToggle;
using Dorrilia.Logging.AddinLogger;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs.AddComponent;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Providers;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Http;
using Dorrilia.Office.ClientLibrary.Request;
using Dorrilia.Office.Resources;
using Microsoft.Office.Interop.PowerPoint;

#endregion

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public partial class AddTextWizardViewModel : AddComponentWizardViewModel
    {
        #region Constructor & Properties

        /// <summary>
        /// The logger is keyed to the declaring type, which is found by reflection on the current
        /// method.
        /// </summary>
        private static readonly AddinLogger _log = new AddinLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public AddTextWizardViewModel(
            object slide,
            DocumentCache documentCache,
            DorriliaObject selectedObject,
            ComponentType componentType,
            IDorriliaDataSource dataSource,
            IApplicationSettings settings)
            : base(
                new ComponentTextBuilder(documentCache, slide),
                documentCache,
                selectedObject,
                componentType,
                dataSource,
                settings)
        {
            // A selected object means edit mode, and it is kept so PrepareBuilderRequest can read
            // its saved template and text range later.
            _isEdit = selectedObject != null;

            if (_isEdit == true)
                _selectedObject = selectedObject;

            DialogTitle = _isEdit == true ? LocalisedResource.EditComponentTextTitle : LocalisedResource.AddComponentTextTitle;
            CreateText = _isEdit == true ? LocalisedResource.btnUpdate : LocalisedResource.btnCreate;

            WizardType = WizardType.Text;

            var stepConfig = new WizardStepViewModelRequest(LocalisedResource.AddComponentTextPreview, 3, false, false);

            // The lambdas read the page step's preview model and dimensions each time they are
            // called, so the template step sees the values current at that point rather than those
            // present at construction.
            SetTextTemplateWizardStep = new StepSetTextTemplateViewModel(stepConfig, () => SelectPagesWizardStep.PreviewViewModel, () => SelectPagesWizardStep.ViewDimensions, documentCache);

            AddNextWizardStep(SetTextTemplateWizardStep);
        }

        #endregion Constructor

        /// <summary>
        /// Raises property change on every set so the bound UI can show or hide a loading state;
        /// SetupPreviewText also uses it to refuse to re-enter.
        /// </summary>
        public bool IsLoadingPreviewText
        {
            get { return _isLoadingPreviewText; }
            set
            {
                _isLoadingPreviewText = value;
                OnPropertyChanged(nameof(IsLoadingPreviewText));
            }
        }

        #region Override Methods for Move-Next/Previous (Wizard)

        /// <summary>
        /// Because this is async void and nobody awaits it, every failure has to be caught here and
        /// sent to ViewManager.HandleException.
        /// </summary>
        protected override async void MoveNext()
        {
            try
            {
                if (ActiveWizardStep is StepSelectPagesViewModel)
                {
                    _log.Info("Pre-loading text preview data.");

                    DataPreviewGridViewModel previewViewModel = null;

                    // Dimensions are loaded only once; later passes reuse the preview model the
                    // page step already holds.
                    if (!SelectPagesWizardStep.IsPreviewDataLoaded)
                    {
                        _log.Info("Loading the data preview grid.");

                        previewViewModel = await SelectPagesWizardStep.LoadDimensions();

                        if (previewViewModel != null)
                        {
                            SelectPagesWizardStep.PreviewViewModel = previewViewModel;
                            // The cell-selected handler is attached only to a newly loaded preview
                            // model, so a reused model does not get a second subscription here.
                            SelectPagesWizardStep.PreviewViewModel.OnCellSelected += PreviewViewModel_OnCellSelected;
                        }
                    }
                    else
                    {
                        previewViewModel = SelectPagesWizardStep.PreviewViewModel;
                    }

                    // Grab the preview view model instance that was created by the previous step, and use it for our own purpose now.

                    SetTextTemplateWizardStep.PreviewViewModel = previewViewModel;

                    // If we failed to load the PreviewViewModel data, then display an error message and exit without populating the data for the next step.

                    if (SetTextTemplateWizardStep.PreviewViewModel == null)
                    {
                        // The exception is caught below, so the loading flags are not set and
                        // base.MoveNext is skipped, and the wizard stays on the page step.
                        _log.Error("Next: Failed to load the PreviewViewModel instance for the Text Template wizard step." +
                                   "Cannot continue.");
                        throw new InvalidOperationException("Failed to load the PreviewViewModel instance for the Text Template " +
                                                            "wizard step. Cannot continue.");
                    }

                    // These flags are set only after the null check, so a failed load never leaves
                    // the page step showing a loading state.
                    SelectPagesWizardStep.IsLoading = true;
                    SelectPagesWizardStep.IsLoadingPreview = true;
                    SelectPagesWizardStep.InfoText = LocalisedResource.PageSelectionLoadingPreviewText;

                    // Pre-populate with an empty FlowDocument in case we need to actually add text for preview mode.

                    if (SetTextTemplateWizardStep.PreviewFlowDocument == null)
                        SetTextTemplateWizardStep.PreviewFlowDocument = new FlowDocument();

                    // Editing or injected data is the only case where existing text must appear in
                    // the editor; otherwise the selections are left as they were.
                    if (_isEdit || SetTextTemplateWizardStep.HasInjectedData)
                    {
                        IList<CellDetails> selectedCells = null;
                        IList<DimensionDetails> selectedDimensions = null;
                        IList<CustomTextFieldMapping> selectedCustomFields = null;

                        // Grab the editable preview text.

                        var constructResponse = SetupPreviewText();

                        // Build up the flow-document to use with the text editor.

                        if (constructResponse != null)
                        {
                            _log.Info("Building FlowDocument paragraph from text range construct.");

                            // The three lists start null and are passed by ref so the helper can
                            // assign them.
                            var paragraph = FlowDocumentHelper.BuildFlowDocumentParagraph(constructResponse, ref selectedCells, ref selectedDimensions,
                                ref selectedCustomFields);

                            // Clearing first keeps repeated forward moves from stacking copies of
                            // the paragraph.
                            SetTextTemplateWizardStep.PreviewFlowDocument.Blocks.Clear();
                            SetTextTemplateWizardStep.PreviewFlowDocument.Blocks.Add(paragraph);
                        }

                        _log.Info("Selecting dimensions, and data-grid cells");

                        // If SetupPreviewText returned null because it was already running, these
                        // are assigned as null.
                        SetTextTemplateWizardStep.SelectedCells = selectedCells;
                        SetTextTemplateWizardStep.SelectedDimensions = selectedDimensions;
                        SetTextTemplateWizardStep.SelectedCustomFields = selectedCustomFields;

                    }

                    _log.Info("Finished pre-loading text preview data.");

                    // Setting IsPreviewDataLoaded to true makes the next forward move from this
                    // step reuse the preview model instead of loading it again.
                    SelectPagesWizardStep.IsLoading = false;
                    SelectPagesWizardStep.IsLoadingPreview = false;
                    SelectPagesWizardStep.IsLoadingDimensions = false;
                    SelectPagesWizardStep.IsPreviewDataLoaded = true;
                    SelectPagesWizardStep.CanRunSelectDimensionChanged = true;
                    SelectPagesWizardStep.InfoText = LocalisedResource.PageSelectionOnDataPreview;
                }

                // Preloading runs before the base advance, so the template step already holds its
                // data when it becomes active.
                base.MoveNext();

                // The step is checked after advancing, so the handler is attached only once the
                // template step has actually become active.
                if (ActiveWizardStep is StepSetTextTemplateViewModel)
                    SelectPagesWizardStep.OnCellSelected += PreviewViewModel_OnCellSelected;
            }
            catch (Exception ex)
            {
                _log.Error($"Next:ex.Message:{ex.Message}");
                ViewManager.HandleException(ex);
            }
        }

        protected override void MovePrevious()
        {
            // This mirrors the subscription made in MoveNext, so going back and then forward again
            // does not attach the handler twice.
            if (ActiveWizardStep is StepSetTextTemplateViewModel)
                SelectPagesWizardStep.OnCellSelected -= PreviewViewModel_OnCellSelected;

            // Hide the data preview, but preserve the data for later reference.

            SelectPagesWizardStep.IsPreviewDataLoaded = false;

            // Since we no longer have access to the preview data object instance, we don't know whether the view model that is linked to the preview has been edited or not.

            if (SelectPagesWizardStep.ActiveConnection != null)
                SelectPagesWizardStep.ActiveConnection.IsEdited = false;

            // The base step change runs last, after the flags are reset while the template step is
            // still active.
            base.MovePrevious();
        }

        #endregion Override Methods for Move-Next/Previous (Wizard)

        #region Text Component-specific code (Create and Edit)

        /// <summary>
        /// The base request supplies the view data table and the selected dimensions, which are
        /// wrapped in a text request together with the template, the shape's text range and the
        /// editor document.
        /// </summary>
        protected override BuilderConstructRequest PrepareBuilderRequest()
        {
            _log.Info("Preparing the builder construct request.");

            var tableConstructRequest = base.PrepareBuilderRequest();
            TextRange textRange = null;

            string textTemplate;

            // The saved template is used only when the whole chain from the selected object to the
            // tag is non-null and the user has not edited the template; in every other case the
            // editor preview's template is used.
            if (_selectedObject != null && _selectedObject.ShapeTag != null && _selectedObject.ShapeTag.Tag != null && SetTextTemplateWizardStep.IsEdited == false)
            {
                textTemplate = _selectedObject.ShapeTag.Tag.TextboxTemplate;
            }
            else
            {
                textTemplate = SetTextTemplateWizardStep.GetPreviewTextTemplate();
            }

            // When a new component is being added there is no shape, so the text range stays null.
            if (_selectedObject?.Shape != null)
                textRange = ((Shape)_selectedObject.Shape).TextFrame.TextRange;

            return new BuilderConstructTextRequest(tableConstructRequest.ViewDataTable, tableConstructRequest.SelectedDimensions,
                                                textTemplate, textRange, SetTextTemplateWizardStep.PreviewFlowDocument);
        }

        /// <summary>
        /// This returns null, instead of building a second request, while an earlier call still has
        /// IsLoadingPreviewText set.
        /// </summary>
        private BuilderConstructTextRequest SetupPreviewText()
        {
            if (IsLoadingPreviewText)
            {
                _log.Info("SetupPreviewText currently in progress, so exiting method");
                return null;
            }
            _log.Info("Constructing text preview.");
            IsLoadingPreviewText = true;

            // Construct a request using the same process as when a user clicks "Add Component", so that we can display all of the available text.

            var constructRequest = (BuilderConstructTextRequest)PrepareBuilderRequest();
            _log.Info("Finished constructing text preview.");
            // The flag is cleared before returning so that later forward moves can build the
            // preview again.
            IsLoadingPreviewText = false;
            return constructRequest;
        }

        /// <summary>
        /// Each cell picked in the preview grid is passed to the template step.
        /// </summary>
        private void PreviewViewModel_OnCellSelected(SelectedCellDetailsViewModel selectedCellDetails)
        {
            SetTextTemplateWizardStep.AddSelectedCell(selectedCellDetails);
        }

        #endregion Text Component-specific code (Create and Edit)
    }
}
