/*
 * Runs the wizard that adds or edits a text component on a PowerPoint slide, on top of the shared
 * component wizard base with a text builder. The constructor appends a text-template step after
 * the page-selection step. When the user moves forward from page selection, MoveNext loads or
 * reuses the data preview grid and passes it to the template step. In edit mode, or when the
 * template step has injected data, it also rebuilds the preview FlowDocument and the selected
 * cells, dimensions and custom fields from a builder request. PrepareBuilderRequest combines the
 * base table and dimensions with a text template and the selected shape's text range. Cell clicks
 * in the preview reach the template step through PreviewViewModel_OnCellSelected, which is
 * subscribed when moving forward and unsubscribed when moving back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.Models;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.Resources;
using Dorrilia.Plugins.Data;
using DynamicData;
using ReactiveUI;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public partial class AddTextWizardViewModel : AddComponentWizardViewModel
    {
        public AddTextWizardViewModel(object slide,
            DocumentCache documentCache,
            DorriliaObject selectedObject,
            ComponentType componentType,
            IDorriliaDataSource dataSource,
            Integrations.Common.Settings.Interfaces.IApplicationSettings settings)
            : base(new ComponentTextBuilder(documentCache, slide), documentCache, selectedObject, componentType, dataSource, settings)
        {
            // Edit mode is fixed for the dialog's lifetime; it decides the labels and whether
            // MoveNext rebuilds the preview from the existing template.
            _isEdit = selectedObject != null;

            if (_isEdit)
            {
                _selectedObject = selectedObject;
            }

            DialogTitle = _isEdit ? LocalisedResource.EditComponentTextTitle : LocalisedResource.AddComponentTextTitle;
            CreateText = _isEdit ? LocalisedResource.btnUpdate : LocalisedResource.btnCreate;
            WizardType = WizardType.Text;

            WizardStepViewModelRequest setTextStepRequest = new WizardStepViewModelRequest(LocalisedResource.AddComponentTextPreview, 3, false, false);

            // The lambdas read SelectPagesWizardStep each time they are called, so the template
            // step always gets the preview grid and dimensions current at that moment, not the
            // values at construction.
            SetTextTemplateWizardStep = new StepSetTextTemplateViewModel(setTextStepRequest,
                () => SelectPagesWizardStep.PreviewViewModel,
                () => SelectPagesWizardStep.ViewDimensions,
                documentCache
            );

            AddNextWizardStep(SetTextTemplateWizardStep);
        }

        /// <summary>
        /// Acts as a busy flag for SetupPreviewText and raises change notification so the view can
        /// show loading state.
        /// </summary>
        public bool IsLoadingPreviewText
        {
            get => _isLoadingPreviewText;
            set
            {
                _isLoadingPreviewText = value;
                OnPropertyChanged(nameof(IsLoadingPreviewText));
            }
        }

        /// <summary>
        /// Because this is async void, every exception, including one raised after the await, is
        /// caught below and passed to ViewManager.HandleException so none escapes to the caller.
        /// </summary>
        protected override async void MoveNext()
        {
            try
            {
                // Preview data is prepared only when leaving the page-selection step; on other
                // steps the method goes straight to base.MoveNext.
                if (ActiveWizardStep is StepSelectPagesViewModel)
                {
                    _log.Info("Pre-loading text preview data.");

                    DataPreviewGridViewModel dataPreviewGridViewModel = null;
                    // IsPreviewDataLoaded is cleared by MovePrevious, so returning to page
                    // selection and moving forward again reloads the grid rather than reusing a
                    // stale one.
                    if (!SelectPagesWizardStep.IsPreviewDataLoaded)
                    {
                        _log.Info("Loading the data preview grid.");
                        dataPreviewGridViewModel = await SelectPagesWizardStep.LoadDimensions();

                        if (dataPreviewGridViewModel != null)
                        {
                            SelectPagesWizardStep.PreviewViewModel = dataPreviewGridViewModel;
                            // The handler is attached only to a freshly loaded grid; a reused grid
                            // keeps the subscription it already has.
                            SelectPagesWizardStep.PreviewViewModel.OnCellSelected += PreviewViewModel_OnCellSelected;
                        }
                    }
                    else
                    {
                        dataPreviewGridViewModel = SelectPagesWizardStep.PreviewViewModel;
                    }

                    SetTextTemplateWizardStep.PreviewViewModel = dataPreviewGridViewModel;

                    // A null grid can come from LoadDimensions returning null; the exception lands
                    // in the catch below, and the wizard does not advance.
                    if (SetTextTemplateWizardStep.PreviewViewModel == null)
                    {
                        _log.Error("Next: Failed to load the PreviewViewModel instance for the Text Template wizard step." +
                                   "Cannot continue.");
                        throw new InvalidOperationException("Failed to load the PreviewViewModel instance for the Text Template wizard step. " +
                                                            "Cannot continue.");
                    }

                    // Loading flags show progress on the page-selection step while the preview is
                    // built; they are cleared again once the preview data is ready.
                    SelectPagesWizardStep.IsLoading = true;
                    SelectPagesWizardStep.IsLoadingPreview = true;
                    SelectPagesWizardStep.InfoText = LocalisedResource.PageSelectionLoadingPreviewText;

                    if (SetTextTemplateWizardStep.PreviewFlowDocument == null)
                    {
                        SetTextTemplateWizardStep.PreviewFlowDocument = new FlowDocument();
                    }

                    // For a new component with no injected data, no preview is built, and the
                    // selected cells, dimensions and custom fields are left unchanged.
                    if (_isEdit || SetTextTemplateWizardStep.HasInjectedData)
                    {
                        IList<CellDetails> selectCells = null;
                        IList<DimensionDetails> selectDims = null;
                        IList<CustomTextFieldMapping> customFields = null;

                        // If SetupPreviewText returns null because a build is already running, the
                        // document is left alone and the three selections below are set to null.
                        BuilderConstructTextRequest builderRequest = SetupPreviewText();

                        if (builderRequest != null)
                        {
                            _log.Info("Building FlowDocument paragraph from text range construct.");

                            Paragraph flowDocumentParagraph =
                                FlowDocumentHelper.BuildFlowDocumentParagraph(builderRequest, out selectCells, out selectDims, out customFields);

                            SetTextTemplateWizardStep.PreviewFlowDocument.Blocks.Clear();
                            SetTextTemplateWizardStep.PreviewFlowDocument.Blocks.Add(flowDocumentParagraph);
                        }

                        _log.Info("Selecting dimensions, and data-grid cells");

                        SetTextTemplateWizardStep.SelectedCells = selectCells;
                        SetTextTemplateWizardStep.SelectedDimensions = selectDims;
                        SetTextTemplateWizardStep.SelectedCustomFields = customFields;
                    }

                    _log.Info("Finished pre-loading text preview data.");

                    SelectPagesWizardStep.IsLoading = false;
                    SelectPagesWizardStep.IsLoadingPreview = false;
                    SelectPagesWizardStep.IsLoadingDimensions = false;
                    SelectPagesWizardStep.IsPreviewDataLoaded = true;
                    SelectPagesWizardStep.CanRunSelectDimensionChanged = true;
                    SelectPagesWizardStep.InfoText = LocalisedResource.PageSelectionOnDataPreview;
                }

                // The base call runs after the preview is prepared, so the template step already
                // has its grid and document when it becomes active.
                base.MoveNext();

                if (ActiveWizardStep is StepSetTextTemplateViewModel)
                {
                    SelectPagesWizardStep.OnCellSelected += PreviewViewModel_OnCellSelected;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Next:ex.Message:{ex.Message}");
                ViewManager.HandleException(ex, null, null);
            }
        }

        /// <summary>
        /// Unsubscribing only when leaving the template step mirrors the subscription made in
        /// MoveNext after it became active.
        /// </summary>
        protected override void MovePrevious()
        {
            if (ActiveWizardStep is StepSetTextTemplateViewModel)
            {
                SelectPagesWizardStep.OnCellSelected -= PreviewViewModel_OnCellSelected;
            }

            // Forcing a reload on the next MoveNext means changes to page selection are picked up
            // in a fresh preview grid.
            SelectPagesWizardStep.IsPreviewDataLoaded = false;

            if (SelectPagesWizardStep.ActiveConnection != null)
            {
                SelectPagesWizardStep.ActiveConnection.IsEdited = false;
            }

            base.MovePrevious();
        }

        protected override BuilderConstructRequest PrepareBuilderRequest()
        {
            _log.Info("Preparing the builder construct request.");

            BuilderConstructRequest baseRequest = base.PrepareBuilderRequest();

            Microsoft.Office.Interop.PowerPoint.TextRange selectedTextRange = null;

            string textTemplate;
            // The template stored on the shape's tag is used only while the user has not edited
            // the template step; after an edit, the template currently in the step wins.
            if (_selectedObject != null && _selectedObject.ShapeTag != null && _selectedObject.ShapeTag.Tag != null
                && !SetTextTemplateWizardStep.IsEdited)
            {
                textTemplate = _selectedObject.ShapeTag.Tag.TextboxTemplate;
            }
            else
            {
                // Adhoc template preview:
                textTemplate = SetTextTemplateWizardStep.GetPreviewTextTemplate();
            }

            // Only an existing shape provides a text range; for a new component the range stays
            // null.
            if (_selectedObject?.Shape != null)
            {
                selectedTextRange = ((Microsoft.Office.Interop.PowerPoint.Shape) _selectedObject.Shape).TextFrame.TextRange;
            }

            // The base request supplies the data table and dimensions; the text-specific fields
            // are added on top, so SetupPreviewText can cast the result back to this type.
            return new BuilderConstructTextRequest(baseRequest.ViewDataTable,
                baseRequest.SelectedDimensions,
                textTemplate,
                selectedTextRange,
                SetTextTemplateWizardStep.PreviewFlowDocument);
        }

        private BuilderConstructTextRequest SetupPreviewText()
        {
            // Re-entry guard: a second call while a build is in progress returns null instead of
            // building a second request.
            if (IsLoadingPreviewText)
            {
                _log.Info("SetupPreviewText currently in progress, so exiting method");
                return null;
            }

            _log.Info("Constructing text preview.");

            IsLoadingPreviewText = true;

            BuilderConstructTextRequest builderRequest = (BuilderConstructTextRequest) PrepareBuilderRequest();

            _log.Info("Finished constructing text preview.");

            IsLoadingPreviewText = false;

            return builderRequest;
        }

        /// <summary>
        /// Forwards each cell clicked in the preview grid to the template step, which adds it to
        /// the selection.
        /// </summary>
        private void PreviewViewModel_OnCellSelected(SelectedCellDetailsViewModel selectedCellDetails)
        {
            SetTextTemplateWizardStep.AddSelectedCell(selectedCellDetails);
        }
    }
}
