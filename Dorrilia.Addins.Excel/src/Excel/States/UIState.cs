/*
 * Holds immutable flags for the overlay, the workspace, model and module pickers, the list cell
 * and the ribbon. It also holds the wizard's and the selected cell's nested UI states. New states
 * come from a previous one plus an anonymous object of changes read by StateChanges.Pick, and
 * get-only aliases expose some flags under second names.
 */
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.TaskPane.ListCell.State;

namespace Dorrilia.Addins.Excel.States
{
    /// <summary>
    /// Overlay, picker and ribbon flags of the add-in's windows.
    /// </summary>
    public class UIState
    {
        /// <summary>
        /// modulesLoading is last because an optional parameter must follow the required ones, and
        /// calls that leave it out get false.
        /// </summary>
        public UIState(bool showOverlay, bool workspacesEnabled, bool modelsEnabled, bool modulesEnabled, bool viewsEnabled,
            bool listCellEnabled, bool showSelectCell, bool workspacesLoading, bool modelsLoading, bool ribbonEnabled,
            WizardUIState wizardUI, SelectCellUIState selectCellUIState, bool modulesLoading = false)
        {
            ShowOverlay = showOverlay;
            WorkspacesEnabled = workspacesEnabled;
            ModelsEnabled = modelsEnabled;
            ModulesEnabled = modulesEnabled;
            ViewsEnabled = viewsEnabled;
            ListCellEnabled = listCellEnabled;
            ShowSelectCell = showSelectCell;
            WorkspacesLoading = workspacesLoading;
            ModelsLoading = modelsLoading;
            ModulesLoading = modulesLoading;
            RibbonEnabled = ribbonEnabled;
            // this. is required because the property and the parameter share the name wizardUI;
            // without it the parameter would be assigned to itself.
            this.wizardUI = wizardUI;
            SelectCellUIState = selectCellUIState;
        }

        /// <summary>
        /// Each argument is the change member of that name, matched without regard to case and
        /// converted to the target type, or else the previous value. Example: new { ModelsLoading =
        /// true, ShowOverlay = 1 } sets ModelsLoading, turns ShowOverlay on through
        /// Convert.ChangeType and keeps the rest. A null member keeps a bool but clears wizardUI or
        /// SelectCellUIState.
        /// </summary>
        public UIState(UIState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(ShowOverlay), previous.ShowOverlay),
            StateChanges.Pick(changes, nameof(WorkspacesEnabled), previous.WorkspacesEnabled),
            StateChanges.Pick(changes, nameof(ModelsEnabled), previous.ModelsEnabled),
            StateChanges.Pick(changes, nameof(ModulesEnabled), previous.ModulesEnabled),
            StateChanges.Pick(changes, nameof(ViewsEnabled), previous.ViewsEnabled),
            StateChanges.Pick(changes, nameof(ListCellEnabled), previous.ListCellEnabled),
            StateChanges.Pick(changes, nameof(ShowSelectCell), previous.ShowSelectCell),
            StateChanges.Pick(changes, nameof(WorkspacesLoading), previous.WorkspacesLoading),
            StateChanges.Pick(changes, nameof(ModelsLoading), previous.ModelsLoading),
            StateChanges.Pick(changes, nameof(RibbonEnabled), previous.RibbonEnabled),
            StateChanges.Pick(changes, nameof(wizardUI), previous.wizardUI),
            StateChanges.Pick(changes, nameof(SelectCellUIState), previous.SelectCellUIState),
            StateChanges.Pick(changes, nameof(ModulesLoading), previous.ModulesLoading))
        {
        }

        public bool ShowOverlay { get; }
        public bool WorkspacesEnabled { get; }
        public bool ModelsEnabled { get; }
        public bool ModulesEnabled { get; }
        public bool ViewsEnabled { get; }
        public bool ListCellEnabled { get; }
        public bool ShowSelectCell { get; }
        public bool WorkspacesLoading { get; }
        public bool ModelsLoading { get; }
        public bool ModulesLoading { get; }
        public bool RibbonEnabled { get; }
        public WizardUIState wizardUI { get; }
        public SelectCellUIState SelectCellUIState { get; }

        /// <summary>
        /// These aliases are computed from a stored flag on every read; for example, isBusy is
        /// ShowOverlay. The copy constructor never reads them, so a change object must use the
        /// stored property names.
        /// </summary>
        public bool RibbonActionEnabled => RibbonEnabled;
        public bool ModuleEnabled => ModulesEnabled;
        public bool ShowWorkspaceSpinner => WorkspacesLoading;
        public bool workspacesEnabled => WorkspacesEnabled;
        public bool modelsEnabled => ModelsEnabled;
        public bool modulesEnabled => ModulesEnabled;
        public bool ShowModelSpinner => ModelsLoading;
        public bool ShowModuleSpinner => ModulesLoading;
        public bool isBusy => ShowOverlay;
    }
}
