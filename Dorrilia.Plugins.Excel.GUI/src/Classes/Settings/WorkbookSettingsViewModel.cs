/*
 * Keeps a workbook's settings as a ReactiveUI view model that Newtonsoft.Json serialises opt-in,
 * so only members marked [JsonProperty] are written. Five display flags are backed by private
 * fields and raise change notifications, while the sixteen layout switches are plain
 * auto-properties. The constructor sets the five flags from its arguments and, when given another
 * IWorkbookSettings, copies the switches from it. Copy builds a new instance by passing its own
 * flags and itself to that constructor.
 */
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Newtonsoft.Json;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    /// <summary>
    /// With MemberSerialization.OptIn the private fields below are never written; their values are
    /// saved and restored through the public properties that carry [JsonProperty].
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject(MemberSerialization.OptIn)]
    public class WorkbookSettingsViewModel : ViewModelBase, IWorkbookSettings
    {
        /// <summary>
        /// RaiseAndSetIfChanged stores the value and raises a property-changed notification only
        /// when it differs from the field, so assigning the same value twice notifies once.
        /// </summary>
        [JsonProperty]
        public bool PreserveExcelFormatting
        {
            get { return _preserveExcelFormatting; }
            set { this.RaiseAndSetIfChanged(ref _preserveExcelFormatting, value); }
        }
        
        [JsonProperty]
        public bool PreserveExcelFormulas
        {
            get => _preserveExcelFormulas;
            set => this.RaiseAndSetIfChanged(ref _preserveExcelFormulas, value);
        }

        [JsonProperty]
        public bool ApplyDorriliaStyling
        {
            get => _applyStyling;
            set => this.RaiseAndSetIfChanged(ref _applyStyling, value);
        }
        
        [JsonProperty]
        public bool InsertNewMembersOnRefresh
        {
            get => _insertNewMembers;
            set => this.RaiseAndSetIfChanged(ref _insertNewMembers, value);
        }

        [JsonProperty]
        public bool DisplayConnectionDetails
        {
            get => _displayConDetails;
            set => this.RaiseAndSetIfChanged(ref _displayConDetails, value);
        }

        /// <summary>The pivot dialog's layout switches: this dialog does not show them and keeps them as they were.</summary>
        [JsonProperty]
        public bool UseDefaultModuleFilterSwitches { get; set; }
        /// <summary>
        /// These auto-properties raise no change notification, so a view bound to one does not
        /// update when code assigns it.
        /// </summary>
        [JsonProperty]
        public bool GroupByCode { get; set; }
        [JsonProperty]
        public bool GroupByListName { get; set; }
        [JsonProperty]
        public bool GroupByModuleName { get; set; }
        [JsonProperty]
        public bool GroupByDimensionName { get; set; }
        [JsonProperty]
        public bool SuppressZeroes { get; set; }
        [JsonProperty]
        public bool IgnoreDimensionOrder { get; set; }
        [JsonProperty]
        public bool AscendingOrder { get; set; }
        [JsonProperty]
        public bool EnableColorCoding { get; set; }
        [JsonProperty]
        public bool IdAndNameSelected { get; set; }
        [JsonProperty]
        public bool TreatBlankSortCellsAsZero { get; set; }
        [JsonProperty]
        public bool PushChangesToDorrilia { get; set; }
        [JsonProperty]
        public bool ClearCellBackground { get; set; }
        [JsonProperty]
        public bool ValidateDisabledCells { get; set; }
        [JsonProperty]
        public bool UseKeyColumnDataFormat { get; set; }
        [JsonProperty]
        public bool AggregateDuplicates { get; set; }

        /// <summary>
        /// With layoutSwitches null every switch keeps the bool default of false. The five flags
        /// always come from the arguments and are never read from layoutSwitches, even when it is
        /// given.
        /// </summary>
        public WorkbookSettingsViewModel(bool preserveExcelFormatting, bool preserveExcelFormulas, bool applyStyling, bool insertNewMembers, bool displayConDetails,
            IWorkbookSettings layoutSwitches = null)
        {
            PreserveExcelFormatting = preserveExcelFormatting;
            PreserveExcelFormulas = preserveExcelFormulas;
            ApplyDorriliaStyling = applyStyling;
            InsertNewMembersOnRefresh = insertNewMembers;
            DisplayConnectionDetails = displayConDetails;
            // The early exit skips all sixteen switch copies: new WorkbookSettingsViewModel(true,
            // false, true, false, true) ends with GroupByCode and every other switch false.
            if (layoutSwitches == null) return;
            UseDefaultModuleFilterSwitches = layoutSwitches.UseDefaultModuleFilterSwitches;
            GroupByCode = layoutSwitches.GroupByCode;
            GroupByListName = layoutSwitches.GroupByListName;
            GroupByModuleName = layoutSwitches.GroupByModuleName;
            GroupByDimensionName = layoutSwitches.GroupByDimensionName;
            SuppressZeroes = layoutSwitches.SuppressZeroes;
            IgnoreDimensionOrder = layoutSwitches.IgnoreDimensionOrder;
            AscendingOrder = layoutSwitches.AscendingOrder;
            EnableColorCoding = layoutSwitches.EnableColorCoding;
            IdAndNameSelected = layoutSwitches.IdAndNameSelected;
            TreatBlankSortCellsAsZero = layoutSwitches.TreatBlankSortCellsAsZero;
            PushChangesToDorrilia = layoutSwitches.PushChangesToDorrilia;
            ClearCellBackground = layoutSwitches.ClearCellBackground;
            ValidateDisabledCells = layoutSwitches.ValidateDisabledCells;
            UseKeyColumnDataFormat = layoutSwitches.UseKeyColumnDataFormat;
            AggregateDuplicates = layoutSwitches.AggregateDuplicates;
        }

        /// <summary>
        /// Returns a detached instance with the same flags; edits to the copy do not reach
        /// this object until it is assigned back.
        /// </summary>
        public IWorkbookSettings Copy()
        {
            // Passing this as layoutSwitches carries all sixteen switches into the copy. A switch
            // added to the class must also be copied in the constructor, or Copy will reset it to
            // false.
            return new WorkbookSettingsViewModel(PreserveExcelFormatting, PreserveExcelFormulas, ApplyDorriliaStyling, InsertNewMembersOnRefresh, DisplayConnectionDetails, this);
        }
        
        /// <summary>
        /// Written only through RaiseAndSetIfChanged in the property setters, which keeps
        /// notifications in step with the stored value.
        /// </summary>
        private bool _preserveExcelFormatting;
        private bool _preserveExcelFormulas;
        private bool _applyStyling;
        private bool _insertNewMembers;
        private bool _displayConDetails;
    }
}
