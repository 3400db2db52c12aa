using System.Diagnostics.CodeAnalysis;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Newtonsoft.Json;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    /// <summary>
    /// Only members marked JsonProperty are written to the workbook, so a new setting needs the
    /// attribute or it is silently lost on save and reload.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject(MemberSerialization.OptIn)]
    public class WorkbookSettingsViewModel : ViewModelBase, IWorkbookSettings
    {
        [JsonProperty]
        public bool PreserveExcelFormatting
        {
            get { return _preserveExcelFormatting; }
            // RaiseAndSetIfChanged raises change notification only when the value differs, so
            // setting the same value twice does not refresh bound views.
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

        /// <summary>
        /// Setters run through the notifying properties, so change notifications fire during
        /// construction for any argument that is true.
        /// </summary>
        public WorkbookSettingsViewModel(bool preserveExcelFormatting, bool preserveExcelFormulas, bool applyStyling, bool insertNewMembers, bool displayConDetails)
        {
            PreserveExcelFormatting = preserveExcelFormatting;
            PreserveExcelFormulas = preserveExcelFormulas;
            ApplyDorriliaStyling = applyStyling;
            InsertNewMembersOnRefresh = insertNewMembers;
            DisplayConnectionDetails = displayConDetails;
        }

        /// <summary>
        /// Returns a detached instance with the same five flags; edits to the copy do not reach
        /// this object until it is assigned back.
        /// </summary>
        public IWorkbookSettings Copy()
        {
            // Argument order must match the constructor's parameter order, since all five are bool
            // and a swap still compiles.
            return new WorkbookSettingsViewModel(PreserveExcelFormatting, PreserveExcelFormulas, ApplyDorriliaStyling, InsertNewMembersOnRefresh, DisplayConnectionDetails);
        }
        
        private bool _preserveExcelFormatting;
        private bool _preserveExcelFormulas;
        private bool _applyStyling;
        private bool _insertNewMembers;
        private bool _displayConDetails;
    }
}
