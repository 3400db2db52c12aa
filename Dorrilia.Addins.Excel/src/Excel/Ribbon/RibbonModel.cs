/*
 * Holds a snapshot of ribbon state as flags and strings, most of them fixed by the constructor,
 * whose arguments all default to false or an empty string. Callers can build a model by naming
 * only the flags they need, then compare it with another one through Equals. ShowConflictView,
 * ShowPivotWarning, ShowMetadataStaleWarning, SessionId and ApiUrl keep setters, so those can
 * still change after construction. The API address is not a parameter; it is read from the add-in
 * settings each time a model is built.
 */
using Dorrilia.Addins.Excel.Properties;

namespace Dorrilia.Addins.Excel.Ribbon {

    public class RibbonModel {

        public bool Enabled { get; }
        public bool Logged { get; }
        public bool Connected { get; }

        public bool ShowAuthentication { get; }
        public bool ShowConnectWizard { get; }
        public bool ShowManageConnections { get; }

        public bool ConnectEditEnabled { get; }

        public bool SynchronizeEnabled { get; }

        public bool CloseManually { get; }

        public bool SynchronizeWithFormat { get; }
        public bool SynchronizeWithFormula { get; }

        public bool ShowProgressBar { get; }

        public bool ShowAboutView { get; }
        public bool ShowConflictView { get; set; }
        public bool ShowPivotWarning { get; set; }
        public bool ShowMetadataStaleWarning { get; set; }

        public string Version { get; }
        public string Copyright { get; }

        public string User { get; }

        public string SessionId { get; set; }

        public string ApiUrl { get; set; }

        /// <summary>
        /// Parameter order differs from property order, and enableFormat and enableFormula feed
        /// SynchronizeWithFormat and SynchronizeWithFormula. Named arguments keep calls readable:
        /// for example, new RibbonModel(enabled: true, logged: true) leaves every other flag false
        /// and every string empty.
        /// </summary>
        public RibbonModel(bool enabled = false,
            bool logged = false,
            bool connected = false,
            bool showAuthentication = false,
            bool showConnectWizard = false,
            bool synchronizeEnabled = false,
            bool connectEditEnabled = false,
            bool showManageConnections = false,
            bool showAboutView = false,
            bool showPivotWarning = false,
            bool showMetadataStaleWarning = false,
            bool closeManually = false,
            bool enableFormat = false,
            bool enableFormula = false,
            bool showProgressBar = false,
            string version = "",
            string copyright = "",
            string user = "",
            bool showConflictView = false,
            string sessionId = "") {
            Enabled = enabled;
            Logged = logged;
            Connected = connected;
            ShowAuthentication = showAuthentication;
            ShowConnectWizard = showConnectWizard;
            ShowManageConnections = showManageConnections;
            ShowAboutView = showAboutView;
            CloseManually = closeManually;
            SynchronizeEnabled = synchronizeEnabled;
            ConnectEditEnabled = connectEditEnabled;
            SynchronizeWithFormat = enableFormat;
            SynchronizeWithFormula = enableFormula;
            ShowProgressBar = showProgressBar;
            ShowPivotWarning = showPivotWarning;
            ShowMetadataStaleWarning = showMetadataStaleWarning;
            Version = version;
            User = user;
            Copyright = copyright;
            ShowConflictView = showConflictView;
            SessionId = sessionId;
            // Read once at construction, so a model holds the address that was configured when it
            // was built, unless ApiUrl is set later.
            ApiUrl = AddinSettings.Default.EXTENSIONS_API_SERVER;
        }


        /// <summary>
        /// The as cast turns any argument that is not a RibbonModel into null, which the typed
        /// overload reports as not equal.
        /// </summary>
        public override bool Equals(object obj) {
            return Equals(obj as RibbonModel);
        }

        public bool Equals(RibbonModel other) {
            if (other == null) {
                return false;
            }

            return Enabled == other.Enabled && Logged == other.Logged && Connected == other.Connected &&
                   ShowAuthentication == other.ShowAuthentication && ShowConnectWizard == other.ShowConnectWizard &&
                   ShowManageConnections == other.ShowManageConnections && ShowAboutView == other.ShowAboutView &&
                   CloseManually == other.CloseManually && SynchronizeEnabled == other.SynchronizeEnabled &&
                   ConnectEditEnabled == other.ConnectEditEnabled &&
                   SynchronizeWithFormat == other.SynchronizeWithFormat &&
                   SynchronizeWithFormula == other.SynchronizeWithFormula && ShowProgressBar == other.ShowProgressBar && ShowConflictView == other.ShowConflictView && ShowPivotWarning == other.ShowPivotWarning && ShowMetadataStaleWarning == other.ShowMetadataStaleWarning && Version == other.Version && Copyright == other.Copyright && User == other.User;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }

}
