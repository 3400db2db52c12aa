/*
 * Backs a wizard step where the user composes a text template in a rich text box, mixing typed
 * text with bracketed placeholders for grid cells, page dimensions and custom fields. Each
 * placeholder's inline carries a Guid in its Tag, and three dictionaries map those Guids to the
 * cell, dimension or custom field they stand for. On activation the step rebuilds its selectable
 * dimensions, waits for the preview grid to load and replays saved selections into the
 * dictionaries. Text-change notifications compare the document's Guids with the tracked keys to
 * release deleted placeholders, and GetPreviewTextTemplate walks the document to build the final
 * template string.
 */
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Dorrilia.Office.AddIn.UI.WPF.Controls;
using Dorrilia.Office.ClientLibrary;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Events;
using Dorrilia.Office.ClientLibrary.Interfaces;
using Dorrilia.Office.ClientLibrary.UI.Controls;
using Dorrilia.Office.ClientLibrary.UI.Controls.CustomFieldTextElements;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Office.Resources;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    public class StepSetTextTemplateViewModel : WizardStepViewModel
    {
        protected static ILoggingProxy _log = new LoggingFactory<StepSetTextTemplateViewModel>().Create();
        /// <summary>
        /// Polling interval in milliseconds used by StepActivated while waiting for the preview
        /// data grid to finish loading.
        /// </summary>
        private const int DELAY_WAIT_TIME = 500;

        private DataPreviewGridViewModel _previewGridViewModel;
        private string _previewText;

        /// <summary>
        /// Several Guids may map to equal cell details when the same cell is inserted more than
        /// once, which HandleGridTextBlocksRemoval relies on before deselecting.
        /// </summary>
        private Dictionary<Guid, SelectedCellDetailsViewModel> _injectedGridTextBlocks;
        private Dictionary<Guid, SelectableDimensionViewModel> _injectedDimensionTextBlocks;
        private Dictionary<Guid, ICustomTextField> _injectedCustomTextBlocks;

        /// <summary>
        /// True while AddTextBlockToTextPreview splits and re-merges paragraphs, so
        /// TextPreviewTextChanged skips removal detection for those intermediate document states.
        /// </summary>
        private bool _isAddingTextBlock;

        private FlowDocument _previewFlowDocument;
        /// <summary>
        /// Both getters are called on each activation instead of at construction, so the step reads
        /// the grid and dimensions current at that moment.
        /// </summary>
        private Func<DataPreviewGridViewModel> _previewGridViewModelGetter;
        private Func<ObservableCollection<SyncDimensionViewModel>> _selectedDimensionsGetter;

        /// <summary>
        /// Starts with empty placeholder maps and offers one custom field, the last refresh date,
        /// whose FieldInserted event inserts a placeholder through CustomTextFieldInserted.
        /// </summary>
        public StepSetTextTemplateViewModel(
            WizardStepViewModelRequest wizardStepRequest,
            Func<DataPreviewGridViewModel> dataPreviewViewModelGetter,
            Func<ObservableCollection<SyncDimensionViewModel>> selectedDimensionsGetter,
            DocumentCache documentCache
        ) : base(wizardStepRequest)
        {
            _previewGridViewModelGetter = dataPreviewViewModelGetter;
            _selectedDimensionsGetter = selectedDimensionsGetter;
            _injectedGridTextBlocks = new Dictionary<Guid, SelectedCellDetailsViewModel>();
            _injectedDimensionTextBlocks = new Dictionary<Guid, SelectableDimensionViewModel>();
            _injectedCustomTextBlocks = new Dictionary<Guid, ICustomTextField>();
            TextPreviewTextChangedCommand =
                new RelayCommand<DataPreviewGridControl>(TextPreviewTextChanged);
            TextPreviewSelectionChangedCommand =
                new RelayCommand<BindableRichTextBoxControl>(TextPreviewSelectionChanged);
            InfoText = LocalisedResource.InfoTextComposeTextBox;
            SelectableDimensions = new ObservableCollection<SelectableDimensionViewModel>();
            var lastRefreshDateCustomField = new LastRefreshDateField(documentCache);
            lastRefreshDateCustomField.FieldInserted += (sender, e) => CustomTextFieldInserted(e.Entity);
            CustomTextFields = new ObservableCollection<ICustomTextField> { lastRefreshDateCustomField };
        }


        public RelayCommand<BindableRichTextBoxControl> TextPreviewSelectionChangedCommand { get; private set; }

        public RelayCommand<DataPreviewGridControl> TextPreviewTextChangedCommand { get; private set; }

        public FlowDocument PreviewFlowDocument
        {
            get => _previewFlowDocument;
            set
            {
                _previewFlowDocument = value;
                OnPropertyChanged("PreviewFlowDocument");
            }
        }

        public string PreviewText
        {
            get => _previewText;
            set
            {
                _previewText = value;
                OnPropertyChanged("PreviewText");
            }
        }

        public DataPreviewGridViewModel PreviewViewModel
        {
            get => _previewGridViewModel;
            set
            {
                _previewGridViewModel = value;
                OnPropertyChanged("PreviewViewModel");
            }
        }

        /// <summary>
        /// Set from the view; while it is null AddTextBlockToTextPreview inserts nothing, yet its
        /// callers still register the returned Guid.
        /// </summary>
        public RichTextBox RichTextBoxInstance { get; set; }

        public override bool CanLeaveStep
        {
            get
            {
                if (PreviewFlowDocument == null || PreviewFlowDocument.Blocks.Count <= 0)
                {
                    return false;
                }
                
                // Because && binds tighter than ||, leaving is allowed if any paragraph holds an
                // InlineUIContainer, or if the text is neither empty nor just "\r\n". Every block
                // is assumed to be a Paragraph.
                return PreviewFlowDocument.Blocks.Any(a => ((Paragraph) a).Inlines.ToList().Exists(b => b is InlineUIContainer)) ||
                       !string.IsNullOrEmpty(PreviewText) && PreviewText != "\r\n";
            }
        }

        public bool HasInjectedData => GetInjectedKeys().Count > 0;

        public ObservableCollection<SelectableDimensionViewModel> SelectableDimensions { get; }
            
        public ObservableCollection<ICustomTextField> CustomTextFields { get; }
        
        /// <summary>
        /// Updated by TextPreviewSelectionChanged and used as the insertion point for new
        /// placeholders; null means insert at the document end.
        /// </summary>
        public TextPointer PreviewTextCaretPosition { get; set; }
        
        public string InfoText { get; private set; }

        /// <summary>
        /// Set on each text change outside loading, and cleared by ResetEditState and
        /// ClearInlineBlocks.
        /// </summary>
        public bool IsEdited { get; set; }

        /// <summary>
        /// This and the next two lists hold saved selections that StepActivated replays once the
        /// grid is loaded.
        /// </summary>
        public IList<DimensionDetails> SelectedDimensions { get; set; }

        public IList<CellDetails> SelectedCells { get; set; }

        public IList<CustomTextFieldMapping> SelectedCustomFields { get; set; }
            

        #region Setup

        /// <summary>
        /// Each saved cell becomes a new details object keyed by its saved Id; SelectCell skips ids
        /// already tracked, so activating the step again adds no duplicates.
        /// </summary>
        internal void SetupCellSelection(IList<CellDetails> selectedCells)
        {
            if (selectedCells == null)
            {
                return;
            }
            foreach (CellDetails slideCell in selectedCells)
            {
                var details = new SelectedCellDetailsViewModel
                {
                    CellContent = slideCell.DefaultValue,
                    ColumnEntityLongIds = slideCell.ColumnEntityLongIds,
                    RowEntityLongIds = slideCell.RowEntityLongIds
                };
                
                SelectCell(details, slideCell.Id);
            }
        }

        internal void SetupSelectedDimensions(IList<DimensionDetails> selectedDimensions)
        {
            if (selectedDimensions == null)
            {
                return;
            }
            foreach (DimensionDetails slideDimension in selectedDimensions)
            {
                // Uses a conversion from DimensionDetails to SyncDimensionViewModel to read the
                // selected item id and dimension id.
                SyncDimensionViewModel vmDimension = slideDimension;
                SelectDimension(vmDimension.SelectedItemId, vmDimension.Id, slideDimension.UniqueId);
            }
        }

        internal void SetupInsertedCustomFields(IList<CustomTextFieldMapping> insertedFields)
        {
            if (insertedFields == null)
            {
                return;
            }
            foreach (CustomTextFieldMapping insertedField in insertedFields)
            {
                InsertCustomField(insertedField.InstanceId, insertedField.CustomFieldId);
            }
        }

        /// <summary>
        /// Forgets all placeholder mappings without touching the document or any TimesSelected
        /// counter.
        /// </summary>
        internal void ClearInlineBlocks()
        {
            _injectedGridTextBlocks.Clear();
            _injectedDimensionTextBlocks.Clear();
            _injectedCustomTextBlocks.Clear();
            ResetEditState();
        }

        internal void ResetEditState()
        {
            IsEdited = false;
        }

        #endregion

        #region Removal

        /// <summary>
        /// Gathers the inlines of every paragraph, reads the Id of each InlineElementData tag and
        /// returns the tracked keys that no longer appear. Example: tracked {A, B, C} and inlines
        /// tagged A and C give [B]. Untagged inlines are skipped through the null-conditional; a
        /// Tag of another type would throw.
        /// </summary>
        private List<Guid> GetRemovedTextBlockReferences()
        {
            List<Guid> removedGuids = new List<Guid>();
            List<Inline> inlines = new List<Inline>();
            PreviewFlowDocument.Blocks.ToList().ForEach(a => inlines.AddRange(((Paragraph) a).Inlines));

            var paragraphInlineReferences = inlines.Where(a => ((InlineElementData) a.Tag)?.Id != null).Select(a => ((InlineElementData) a.Tag).Id).ToList();
            foreach (var key in GetInjectedKeys())
            {
                if (!paragraphInlineReferences.Contains(key))
                {
                    removedGuids.Add(key);
                }
            }
            return removedGuids;
        }

        /// <summary>
        /// Each removed Guid is looked up in the cell, dimension and custom-field maps in that
        /// order, and a Guid found in none of them is logged and then throws.
        /// </summary>
        private void HandleGridTextBlocksRemoval(DataPreviewGridControl gridControl, List<Guid> removedCellBlockReferences)
        {
            foreach (Guid guid in removedCellBlockReferences)
            {
                SelectedCellDetailsViewModel removedCellDetails = null;
                SelectableDimensionViewModel removedDimension = null;
                ICustomTextField removedCustomField = null;
                if (_injectedGridTextBlocks.TryGetValue(guid, out removedCellDetails))
                {
                    // The count still includes the entry being removed, hence <= 1, and ==
                    // compares by value. With two placeholders for one cell, deleting the first
                    // sees 2 and leaves the grid selection; deleting the second sees 1 and
                    // deselects.
                    if (_injectedGridTextBlocks.Count(q => q.Value == removedCellDetails) <= 1)
                    {
                        gridControl.ItemDeselected(removedCellDetails);
                    }
                    _injectedGridTextBlocks.Remove(guid);
                }
                else if (_injectedDimensionTextBlocks.TryGetValue(guid, out removedDimension))
                {
                    removedDimension.TimesSelected--;
                    _injectedDimensionTextBlocks.Remove(guid);
                }
                else if (_injectedCustomTextBlocks.TryGetValue(guid, out removedCustomField))
                {
                    removedCustomField.TimesSelected--;
                    _injectedCustomTextBlocks.Remove(guid);
                }
                else
                {
                   _log.Error("Cell cannot be removed");
                   throw new InvalidOperationException("Cell cannot be removed");
                }
            }
        }
        #endregion

        /// <summary>
        /// IsLoading stays true for the whole replay so TextPreviewTextChanged ignores the
        /// resulting changes; setting it false at the end raises Loaded through the base class.
        /// </summary>
        protected override async void StepActivated()
        {
            base.StepActivated();
            IsLoading = true;
            PreviewViewModel = _previewGridViewModelGetter();
            
            // Handlers are detached from the old view models before the list is cleared, so
            // discarded dimensions no longer insert placeholders when selected.
            foreach (SelectableDimensionViewModel selectableDim in SelectableDimensions)
            {
                selectableDim.OnSelectableDimensionSelected -= SelectableDimensionSelected;
            }

            SelectableDimensions.Clear();

            foreach (SyncDimensionViewModel selectedDim in _selectedDimensionsGetter())
            {
                SelectableDimensionViewModel selectableModel = new SelectableDimensionViewModel(selectedDim);
                SelectableDimensions.Add(selectableModel);
                selectableModel.OnSelectableDimensionSelected += SelectableDimensionSelected;
            }

            // Polls every DELAY_WAIT_TIME milliseconds with no upper limit until the grid reports
            // IsLoaded.
            while (!PreviewViewModel.DataGridInstance.PreviewDataGrid.IsLoaded)
            {
                await Task.Delay(DELAY_WAIT_TIME);
            }
            // The order matters: SelectCell needs PreviewViewModel, SelectDimension searches the
            // SelectableDimensions rebuilt above, and InsertCustomField searches CustomTextFields.
            SetupCellSelection(SelectedCells);
            SetupSelectedDimensions(SelectedDimensions);
            SetupInsertedCustomFields(SelectedCustomFields);
            IsLoading = false;
            
        }

        #region Dimensions and Cells
        
        private void SelectableDimensionSelected(SelectableDimensionViewModel selectableDimension)
        {
            // Inserts a "[PageName]" placeholder at the caret and tracks its fresh Guid against
            // the dimension.
            PreviewAddedTextControl textControl = AddTextBlockToTextPreview(selectableDimension.PageName);
            _injectedDimensionTextBlocks.Add((Guid)textControl.Tag, selectableDimension);
        }

        private void CustomTextFieldInserted(ICustomTextField customField)
        {
            // The description of the field's FieldType enum value must be in Guid format,
            // otherwise the Guid constructor throws FormatException. That Guid becomes the
            // placeholder's reference, while the dictionary key is the new instance Guid.
            Guid customTextFieldGuid = new Guid(EnumHelper.GetDescription(customField.FieldType));
            PreviewAddedTextControl textControl = AddTextBlockToTextPreview(customField.DisplayName, customTextFieldGuid);
            _injectedCustomTextBlocks.Add((Guid)textControl.Tag, customField);
        }

        #endregion

        #region Text Preview

        #region Added by model
        
        public void TextPreviewSelectionChanged(BindableRichTextBoxControl richTextBoxControl)
        {
            PreviewTextCaretPosition = richTextBoxControl.CaretPosition;
        }

        /// <summary>
        /// Runs on each document change. Outside loading, and when no insertion is under way and
        /// the document has blocks, it releases placeholders the user deleted before marking the
        /// step edited.
        /// </summary>
        public void TextPreviewTextChanged(DataPreviewGridControl gridControl)
        {
            if (IsLoading)
            {
                return;
            }
            if (!_isAddingTextBlock && PreviewFlowDocument != null && PreviewFlowDocument.Blocks.Count > 0)
            {
                var removedCellBlockReferences = GetRemovedTextBlockReferences();
                HandleGridTextBlocksRemoval(gridControl, removedCellBlockReferences);
            }
            IsEdited = true;
        }

        /// <summary>
        /// Wraps the text in brackets, so "Region" becomes "[Region]", and tags the control with a
        /// new Guid that callers use as their dictionary key.
        /// </summary>
        private PreviewAddedTextControl AddTextBlockToTextPreview(string text, Guid? reference = null)
        {
            PreviewAddedTextControl textControl = new PreviewAddedTextControl
            {
                Text = $@"[{text}]",
                Tag = Guid.NewGuid()
            };
            
            if (RichTextBoxInstance == null)
            {
                return textControl;
            }

            TextPointer oldText;
            Paragraph newParagraph;
            Paragraph oldParagraph;
            TextPointer textPointer;
            Inline insertedInline;

            _isAddingTextBlock = true;
            // Without a saved caret position the placeholder goes to the end of the document.
            if (PreviewTextCaretPosition == null)
            {
                PreviewTextCaretPosition = RichTextBoxInstance.CaretPosition.DocumentEnd;
            }

            // Splitting at the caret returns a pointer at the start of the new paragraph. The
            // control is appended to the first half, the second half's inlines are moved back
            // after it, and the emptied paragraph is removed, so the net effect is an insertion at
            // the caret within the same paragraph.
            oldText = PreviewTextCaretPosition.InsertParagraphBreak();
            newParagraph = oldText.Paragraph;
            oldParagraph = oldText.Paragraph.PreviousBlock as Paragraph;
            oldParagraph.Inlines.Add(textControl);
            // Taken before the moved inlines are appended, so it refers to the inline that carries
            // the new placeholder.
            insertedInline = oldParagraph.Inlines.LastInline;
            

            newParagraph.Inlines.ToList().ForEach(a => oldParagraph.Inlines.Add(a));
            PreviewFlowDocument.Blocks.Remove(newParagraph);

            // The tag holds the instance Guid read by GetRemovedTextBlockReferences and
            // GetPreviewTextTemplate; custom fields also store their field reference.
            insertedInline.Tag = reference == null ? new InlineElementData(textControl.Tag as Guid?) : new InlineElementData(textControl.Tag as Guid?, reference);

            textPointer = RichTextBoxInstance.CaretPosition;
            RichTextBoxInstance.Focus();
            try
            {
                // Moves the caret to just after the inserted inline, measured as an offset from
                // the current caret. A null position keeps the caret, and any exception sends it
                // to the document end.
                int offset = textPointer.GetOffsetToPosition(insertedInline.ElementEnd);
                TextPointer newPosition = textPointer.GetPositionAtOffset(offset);
                RichTextBoxInstance.CaretPosition = newPosition ?? RichTextBoxInstance.CaretPosition;
            }
            catch (Exception)
            {
                RichTextBoxInstance.CaretPosition = RichTextBoxInstance.CaretPosition.DocumentEnd;
            }
            _isAddingTextBlock = false;
            return textControl;
        }
        #endregion

        /// <summary>
        /// Called when the user picks a grid cell; the placeholder shows the cell's content text.
        /// </summary>
        public void AddSelectedCell(SelectedCellDetailsViewModel selectedCellDetails)
        {
            PreviewAddedTextControl addedTextInline =
                AddTextBlockToTextPreview(selectedCellDetails.CellContent);

            _injectedGridTextBlocks.Add((Guid) addedTextInline.Tag, selectedCellDetails);
        }

        #endregion

        #region Setup Methods
        /// <summary>
        /// Used when restoring saved state. Unlike AddSelectedCell it inserts nothing into the
        /// document; it only marks the cell selected in the grid and tracks the saved Guid.
        /// </summary>
        public void SelectCell(SelectedCellDetailsViewModel selectedCellDetails, Guid id)
        {
            if (_injectedGridTextBlocks.ContainsKey(id))
            {
                return;
            }
            PreviewViewModel.SelectCell(selectedCellDetails);
            _injectedGridTextBlocks.Add(id, selectedCellDetails);
        }
            
        public void SelectDimension(long pageId, long dimensionId, Guid id)
        {
            if (_injectedDimensionTextBlocks.ContainsKey(id))
            {
                return;
            }
            // Throws InvalidOperationException if no selectable dimension has this dimension id.
            SelectableDimensionViewModel selectableDimension =
                SelectableDimensions.First(x => x.DimensionId == dimensionId);

            // The count goes up once per tracked placeholder and down again in
            // HandleGridTextBlocksRemoval.
            selectableDimension.TimesSelected++;
            _injectedDimensionTextBlocks.Add(id, selectableDimension);
        }

        /// <summary>
        /// Like the other setup methods, an instance id that is already tracked is skipped. It
        /// throws if no field matches the reference.
        /// </summary>
        public void InsertCustomField(Guid instanceId, Guid customFieldId)
        {
            if (_injectedCustomTextBlocks.ContainsKey(instanceId))
            {
                return;
            }
            ICustomTextField customTextField = CustomTextFields.First(x => x.Reference == customFieldId);
            customTextField.TimesSelected++;
            _injectedCustomTextBlocks.Add(instanceId, customTextField);
        }
        #endregion

        #region TextTemplate

        /// <summary>
        /// Paragraphs are joined with two Environment.NewLine sequences, so paragraphs "A" and "B"
        /// give "A\r\n\r\nB" on Windows. A tagged inline is replaced by the helper's template for
        /// the map that owns its Guid, and contributes nothing if none does; an untagged inline
        /// contributes its plain text.
        /// </summary>
        public string GetPreviewTextTemplate()
        {
            StringBuilder result = new StringBuilder();

            if (PreviewFlowDocument != null && PreviewFlowDocument.Blocks.Count > 0)
            {
                for (int i = 0; i < PreviewFlowDocument.Blocks.Count; i++)
                {
                    if (i > 0)
                    {
                        result.Append(Environment.NewLine);
                        result.Append(Environment.NewLine);
                    }

                    if (PreviewFlowDocument.Blocks.ElementAt(i) == null)
                    {
                        continue;
                    }
                    foreach (Inline inline in ((Paragraph) PreviewFlowDocument.Blocks.ElementAt(i)).Inlines)
                    {
                        // The Tag is read through the application dispatcher, which runs the
                        // delegate on the UI thread that owns the inline.
                        Guid? inlineReference = (Guid?) Application.Current.Dispatcher.Invoke(
                            new Func<Inline, Guid?>(a => a.Tag != null ? ((InlineElementData) a.Tag).Id : null),
                            inline);

                        if (inlineReference.HasValue)
                        {
                            if (_injectedGridTextBlocks.TryGetValue(inlineReference.Value, out SelectedCellDetailsViewModel cellDetails))
                            {
                                result.Append(CreateTextTemplatingHelper.GetCellTemplate(cellDetails.RowEntityLongIds, cellDetails.ColumnEntityLongIds, cellDetails.CellContent));
                            }
                            else if (_injectedDimensionTextBlocks.TryGetValue(inlineReference.Value, out SelectableDimensionViewModel dimension))
                            {
                                result.Append(CreateTextTemplatingHelper.GetPageDimensionTemplate(dimension.DimensionId));
                            }
                            else if (_injectedCustomTextBlocks.TryGetValue(inlineReference.Value, out ICustomTextField customField))
                            {
                                result.Append(CreateTextTemplatingHelper.GetCustomFieldTextTemplate(customField.FieldType));
                            }
                        }
                        else
                        {
                            result.Append(new TextRange(inline.ElementStart, inline.ElementEnd).Text);
                        }
                    }
                }
            }
            return result.ToString();
        }
        #endregion

        /// <summary>
        /// Concatenates the keys of all three maps, cells first, then dimensions, then custom
        /// fields.
        /// </summary>
        private List<Guid> GetInjectedKeys()
        {
            List<Guid> keys = _injectedGridTextBlocks.Keys.ToList();
            keys.AddRange(_injectedDimensionTextBlocks.Keys);
            keys.AddRange(_injectedCustomTextBlocks.Keys);
            return keys;
        }
        
    }
}
