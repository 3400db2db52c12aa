using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class RibbonBuilder
    {
        private readonly AboutButtonViewModelFactory _aboutButtonViewModelFactory;
        private readonly ObsazaButtonViewModelFactory _obsazaButtonViewModelFactory;
        private readonly ExtensionsInfoButtonViewModelFactory _extensionsInfoButtonViewModelFactory;
        private readonly ExtensionsTrainingButtonViewModelFactory _extensionsTrainingButtonViewModelFactory;
        private readonly AskTheCommunityButtonViewModelFactory _askTheCommunityButtonViewModelFactory;
        private readonly CloneConnectionButtonViewModelFactory _cloneConnectionButtonViewModelFactory;
        private readonly RemapConnectionButtonViewModelFactory _remapConnectionButtonViewModelFactory;
        private readonly PivotAndFilterButtonViewModelFactory _pivotAndFilterButtonViewModelFactory;
        private readonly RefreshGenericButtonViewModelFactory _refreshGenericButtonViewModelFactory;
        private readonly RefreshWorksheetButtonViewModelFactory _refreshWorksheetButtonViewModelFactory;
        private readonly RefreshWorkbookButtonViewModelFactory _refreshWorkbookButtonViewModelFactory;
        private readonly HelpCommandViewModelFactory _helpCommandViewModelFactory;
        private readonly CheckForUpdateButtonViewModelFactory _checkForUpdateButtonViewModelFactory;
        private readonly EmailSupportButtonViewModelFactory _emailSupportButtonViewModelFactory;
        private readonly LoginSplitButtonsViewModelFactory _loginSplitButtonViewModelFactory;
        private readonly LoginButtonsViewModelFactory _loginButtonsViewModelFactory;
        private readonly LogoutButtonViewModelFactory _logoutButtonViewModelFactory;
        private readonly GenericConnectionButtonViewModelFactory _genericConnectionButtonViewModelFactory;
        private readonly ReadOnlyConnectionButtonViewModelFactory _readOnlyConnectionButtonViewModelFactory;
        private readonly ReadWriteConnectionButtonViewModelFactory _readWriteConnectionButtonViewModelFactory;
        private readonly SettingsButtonViewModelFactory _settingsButtonViewModelFactory;
        private readonly ShowHideChangesButtonViewModelFactory _showHideChangesButtonViewModelFactory;
        private readonly DataSourceButtonViewModelFactory _dataSourceButtonViewModelFactory;
        private readonly ShowHideTaskPaneButtonViewModelFactory _showHideTaskPaneButtonViewModelFactory;
        private readonly WhatsNewButtonViewModelFactory _whatsNewButtonViewModelFactory;
        private readonly WhatsNewMenuViewModelFactory _whatsNewMenuViewModelFactory;
        private readonly WorkbookUpdateButtonViewModelFactory _workbookUpdateButtonViewModelFactory;
        private readonly JiraButtonViewModelFactory _jiraButtonViewModelFactory;
        private readonly ProvideFeedbackButtonViewModelFactory _provideFeedbackButtonViewModelFactory;
        private readonly ShareFeedbackButtonViewModelFactory _shareFeedbackButtonViewModelFactory;
        private readonly SuggestIdeasButtonViewModelFactory _suggestIdeasButtonViewModelFactory;
        private readonly UserResearchButtonViewModelFactory _userResearchButtonViewModelFactory;
        private readonly TestButtonViewModelFactory _testButtonViewModelFactory;
        private readonly WriteBackFeatureToggle _writeBackFeatureToggle;
        private readonly WorkbookBackupFeatureToggle _workbookBackupFeatureToggle;

        private readonly IObservable<IDataSourceSettings> _dataSourceSettingsProvider;
        private readonly IObservable<IEnvironmentSettings> _environmentSettingsProvider;
        private readonly IRibbonStringProvider _ribbonStringProvider;
        private readonly IRibbonAdapter _ribbonAdapter;

        public RibbonBuilder(AboutButtonViewModelFactory aboutButtonViewModelFactory,
            ObsazaButtonViewModelFactory obsazaButtonViewModelFactory,
            ExtensionsInfoButtonViewModelFactory extensionsInfoButtonViewModelFactory,
            ExtensionsTrainingButtonViewModelFactory extensionsTrainingButtonViewModelFactory,
            AskTheCommunityButtonViewModelFactory askTheCommunityButtonViewModelFactory,
            CloneConnectionButtonViewModelFactory cloneConnectionButtonViewModelFactory,
            RemapConnectionButtonViewModelFactory remapConnectionButtonViewModelFactory,
            PivotAndFilterButtonViewModelFactory pivotAndFilterButtonViewModelFactory,
            RefreshGenericButtonViewModelFactory refreshGenericButtonViewModelFactory,
            RefreshWorksheetButtonViewModelFactory refreshWorksheetButtonViewModelFactory,
            RefreshWorkbookButtonViewModelFactory refreshWorkbookButtonViewModelFactory,
            HelpCommandViewModelFactory helpCommandViewModelFactory,
            CheckForUpdateButtonViewModelFactory checkForUpdateButtonViewModelFactory,
            EmailSupportButtonViewModelFactory emailSupportButtonViewModelFactory,
            LoginSplitButtonsViewModelFactory loginSplitButtonViewModelFactory,
            LoginButtonsViewModelFactory loginButtonsViewModelFactory,
            LogoutButtonViewModelFactory logoutButtonViewModelFactory,
            GenericConnectionButtonViewModelFactory genericConnectionButtonViewModelFactory,
            ReadOnlyConnectionButtonViewModelFactory readOnlyConnectionButtonViewModelFactory,
            ReadWriteConnectionButtonViewModelFactory readWriteConnectionButtonViewModelFactory,
            SettingsButtonViewModelFactory settingsButtonViewModelFactory,
            ShowHideChangesButtonViewModelFactory showHideChangesButtonViewModelFactory,
            DataSourceButtonViewModelFactory dataSourceButtonViewModelFactory,
            ShowHideTaskPaneButtonViewModelFactory showHideTaskPaneButtonViewModelFactory,
            WhatsNewButtonViewModelFactory whatsNewButtonViewModelFactory,
            WhatsNewMenuViewModelFactory whatsNewMenuViewModelFactory,
            WorkbookUpdateButtonViewModelFactory workbookUpdateButtonViewModelFactory,
            JiraButtonViewModelFactory jiraButtonViewModelFactory,
            ProvideFeedbackButtonViewModelFactory provideFeedbackButtonViewModelFactory,
            ShareFeedbackButtonViewModelFactory shareFeedbackButtonViewModelFactory,
            SuggestIdeasButtonViewModelFactory suggestIdeasButtonViewModelFactory,
            UserResearchButtonViewModelFactory userResearchButtonViewModelFactory,
            TestButtonViewModelFactory testButtonViewModelFactory,
            WriteBackFeatureToggle writeBackFeatureToggle,
            IObservable<IDataSourceSettings> dataSourceSettingsProvider,
            IRibbonStringProvider ribbonStringProvider,
            IRibbonAdapter ribbonAdapter,
            IObservable<IEnvironmentSettings> environmentSettingsProvider)
        {
            _aboutButtonViewModelFactory = aboutButtonViewModelFactory;
            _obsazaButtonViewModelFactory = obsazaButtonViewModelFactory;
            _extensionsInfoButtonViewModelFactory = extensionsInfoButtonViewModelFactory;
            _extensionsTrainingButtonViewModelFactory = extensionsTrainingButtonViewModelFactory;
            _askTheCommunityButtonViewModelFactory = askTheCommunityButtonViewModelFactory;
            _cloneConnectionButtonViewModelFactory = cloneConnectionButtonViewModelFactory;
            _remapConnectionButtonViewModelFactory = remapConnectionButtonViewModelFactory;
            _pivotAndFilterButtonViewModelFactory = pivotAndFilterButtonViewModelFactory;
            _refreshGenericButtonViewModelFactory = refreshGenericButtonViewModelFactory;
            _refreshWorksheetButtonViewModelFactory = refreshWorksheetButtonViewModelFactory;
            _refreshWorkbookButtonViewModelFactory = refreshWorkbookButtonViewModelFactory;
            _helpCommandViewModelFactory = helpCommandViewModelFactory;
            _checkForUpdateButtonViewModelFactory = checkForUpdateButtonViewModelFactory;
            _emailSupportButtonViewModelFactory = emailSupportButtonViewModelFactory;
            _loginSplitButtonViewModelFactory = loginSplitButtonViewModelFactory;
            _loginButtonsViewModelFactory = loginButtonsViewModelFactory;
            _logoutButtonViewModelFactory = logoutButtonViewModelFactory;
            _genericConnectionButtonViewModelFactory = genericConnectionButtonViewModelFactory;
            _readOnlyConnectionButtonViewModelFactory = readOnlyConnectionButtonViewModelFactory;
            _readWriteConnectionButtonViewModelFactory = readWriteConnectionButtonViewModelFactory;
            _settingsButtonViewModelFactory = settingsButtonViewModelFactory;
            _showHideChangesButtonViewModelFactory = showHideChangesButtonViewModelFactory;
            _dataSourceButtonViewModelFactory = dataSourceButtonViewModelFactory;
            _showHideTaskPaneButtonViewModelFactory = showHideTaskPaneButtonViewModelFactory;
            _whatsNewButtonViewModelFactory = whatsNewButtonViewModelFactory;
            _whatsNewMenuViewModelFactory = whatsNewMenuViewModelFactory;
            _workbookUpdateButtonViewModelFactory = workbookUpdateButtonViewModelFactory;
            _jiraButtonViewModelFactory = jiraButtonViewModelFactory;
            _provideFeedbackButtonViewModelFactory = provideFeedbackButtonViewModelFactory;
            _shareFeedbackButtonViewModelFactory = shareFeedbackButtonViewModelFactory;
            _suggestIdeasButtonViewModelFactory = suggestIdeasButtonViewModelFactory;
            _userResearchButtonViewModelFactory = userResearchButtonViewModelFactory;
            _testButtonViewModelFactory = testButtonViewModelFactory;
            _writeBackFeatureToggle = writeBackFeatureToggle;
            _dataSourceSettingsProvider = dataSourceSettingsProvider;
            _ribbonStringProvider = ribbonStringProvider;
            _ribbonAdapter = ribbonAdapter;
            _environmentSettingsProvider = environmentSettingsProvider;
        }

        public void Build()
        {
            bool isDebug = false;

            #if DEBUG
                isDebug = true;
            #endif

            _ribbonAdapter.RegisterControl("dorriliaTab", RibbonTab.Create(() => isDebug
                ? _ribbonStringProvider.Ribbon_TabNameDebug
                : _ribbonStringProvider.Ribbon_TabName));

            _ribbonAdapter.RegisterControl("usersGroup", BuildUsersGroup());

            _ribbonAdapter.RegisterControl("connectionGroup", RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_ConnectionGrpName));

            _ribbonAdapter.RegisterControl("SynchronizeGroup", RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_SyncGrpName));
            _ribbonAdapter.RegisterControl("SummaryGroup", RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_MoreGrpName));
            _ribbonAdapter.RegisterControl("OtherGroup", RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_OtherGrpName));

            _ribbonAdapter.RegisterControl("DevGroup", RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_DevGrpName, () => isDebug));

            _ribbonAdapter.RegisterControl("splitLoginButton", _loginSplitButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("splitCreateConnectionButton", RibbonSplitButtonViewModel.Create(_writeBackFeatureToggle.FeatureValueStream));
            _ribbonAdapter.RegisterControl("splitRefreshButton", RibbonSplitButtonViewModel.Create(null));
            _ribbonAdapter.RegisterControl("splitHelp", RibbonSplitButtonViewModel.Create(null));
            _ribbonAdapter.RegisterControl("splitSettings", RibbonSplitButtonViewModel.Create(null));

            _ribbonAdapter.RegisterControl("whatsNewMenu", _whatsNewMenuViewModelFactory.Create());

            _ribbonAdapter.RegisterControl("aboutBtn", _aboutButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("whatsNewBtn", _whatsNewButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("obsazaBtn", _obsazaButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("extensionsInfoBtn", _extensionsInfoButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("askTheCommunityBtn", _askTheCommunityButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("duplicateConnectionBtn", _cloneConnectionButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("pivotAndFilterBtn", _pivotAndFilterButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("refreshWorksheetBtn1", _refreshGenericButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("refreshWorksheetBtn2", _refreshWorksheetButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("refreshAllWorksheetsBtn", _refreshWorkbookButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("helpBtn", _helpCommandViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("emailSupportBtn", _emailSupportButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("updatesBtn", _checkForUpdateButtonViewModelFactory.Create());

            var viewModel = _loginButtonsViewModelFactory.Create();
            _ribbonAdapter.RegisterControl("loginBtn", viewModel);
            _ribbonAdapter.RegisterControl("loginBtn1", viewModel);

            _ribbonAdapter.RegisterControl("logoutBtn", _logoutButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("createConnectionBtn", _genericConnectionButtonViewModelFactory.Create(_writeBackFeatureToggle.FeatureValueStream, true, false));
            _ribbonAdapter.RegisterControl("createConnectionBtn1", _genericConnectionButtonViewModelFactory.Create(_writeBackFeatureToggle.FeatureValueStream, false, false));
            _ribbonAdapter.RegisterControl("createConnectionBtn2", _readOnlyConnectionButtonViewModelFactory.Create(_writeBackFeatureToggle.FeatureValueStream, false, true));
            _ribbonAdapter.RegisterControl("createWritableConnectionBtn", _readWriteConnectionButtonViewModelFactory.Create(_writeBackFeatureToggle.FeatureValueStream));

            _ribbonAdapter.RegisterControl("settingsBtn", _settingsButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("settingsBtn1", _settingsButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("changesPanelToggleBtn", _showHideChangesButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("showHideToolbarBtn", _showHideTaskPaneButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("remapConnectionBtn", _remapConnectionButtonViewModelFactory.Create());

            _ribbonAdapter.RegisterControl("provideFeedbackBtn", _provideFeedbackButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("shareFeedbackBtn", _shareFeedbackButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("suggestIdeasBtn", _suggestIdeasButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("userResearchBtn", _userResearchButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("workbookUpdateBtn", _workbookUpdateButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("dataSourcesBtn", _dataSourceButtonViewModelFactory.Create());
            _ribbonAdapter.RegisterControl("jira", _jiraButtonViewModelFactory.Create());

            _ribbonAdapter.RegisterControl("testBtn", _testButtonViewModelFactory.Create());
        }

        private RibbonGroup BuildUsersGroup()
        {
            return RibbonGroup.Create(() => _ribbonStringProvider.Ribbon_UserGrpName);
        }

        internal class RibbonGroup : ViewModelBase, IRibbonGroup
        {
            private bool _isVisible;
            private string _label;

            public string Label
            {
                get { return _label; }
                set { this.RaiseAndSetIfChanged(ref _label, value); }
            }

            public bool IsVisible
            {
                get { return _isVisible; }
                set { this.RaiseAndSetIfChanged(ref _isVisible, value); }
            }

            public static RibbonGroup Create(Func<string> labelFunc, Func<bool> isVisibleFunc = null)
            {
                return new RibbonGroup
                {
                    Label = labelFunc.Invoke(),
                    IsVisible = isVisibleFunc == null || isVisibleFunc.Invoke()
                };
            }
        }

        internal class RibbonTab : ViewModelBase, IRibbonTab
        {
            public string Label { get; set; }

            public static RibbonTab Create(Func<string> labelFunc)
            {
                return new RibbonTab
                {
                    Label = labelFunc.Invoke()
                };
            }

        }
    }
}
