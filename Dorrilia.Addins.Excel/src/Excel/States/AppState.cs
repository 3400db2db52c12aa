/*
 * Groups the add-in's eight state slices into one immutable object. The constructor sets each
 * slice once and every property is get-only, so changing any slice means building a new AppState
 * from the new slice and the unchanged ones.
 */
using Dorrilia.Addins.Excel.Authentication;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Versions;

namespace Dorrilia.Addins.Excel.States
{
    /// <summary>
    /// The whole add-in state: one slice per root reducer.
    /// </summary>
    public class AppState
    {
        /// <summary>
        /// No argument is checked, so a null slice is stored as null and surfaces only when its
        /// property is read.
        /// </summary>
        public AppState(UIState ui, NavigationState navigation, AuthenticationState authentication, DorriliaState dorrilia,
            WizardState wizard, ConnectionState connection, ImportState import, VersionsState versions)
        {
            Ui = ui;
            Navigation = navigation;
            Authentication = authentication;
            Dorrilia = dorrilia;
            Wizard = wizard;
            Connection = connection;
            Import = import;
            Versions = versions;
        }

        public UIState Ui { get; }
        public NavigationState Navigation { get; }
        public AuthenticationState Authentication { get; }
        public DorriliaState Dorrilia { get; }
        public WizardState Wizard { get; }
        public ConnectionState Connection { get; }
        public ImportState Import { get; }
        public VersionsState Versions { get; }
    }
}
