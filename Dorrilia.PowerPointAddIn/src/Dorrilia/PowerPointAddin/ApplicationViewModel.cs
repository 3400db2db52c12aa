/*
 * Serves the PowerPoint ribbon. It keeps the signed-in user, pushing each change into a shared
 * user subject, and it keeps the session ids. Each button handler resolves its services from the
 * Ninject kernel, so SetKernel must be called before any of them. Most handlers open a dialog and
 * then commit the presentation's data model, which is held by PowerPointAddin.DocumentModel.
 * Nearly every path ends in RaiseStateChanged, so the ribbon redraws even when a dialog is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Dorrilia.Office.AddIn.Views;
using Dorrilia.Office.Resources;
using System.Windows;
using Dorrilia.Authentication;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Authentication.Views;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh;
using Dorrilia.Office.AddIn.Views.Dialogs;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.Office.ClientLibrary.Helpers;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using DataSourcesView = Dorrilia.Plugins.Excel.GUI.Views.DataSourcesView;
using Dorrilia.PowerPointAddIn.BL.Helpers;
using Dorrilia.WPF.UI.Views;
using Microsoft.Office.Core;
using Ninject;
using IDorriliaDataSource = Dorrilia.Office.AddIn.Interfaces.IDorriliaDataSource;
using ISessionManager = Dorrilia.Authentication.Interfaces.ISessionManager;

namespace Dorrilia.PowerPointAddIn
{
    /// <summary>
    /// Holds the signed-in user and the session ids, and does the job behind every ribbon button.
    /// </summary>
    public class ApplicationViewModel : ISessionManager, IDisposable
    {
        private readonly ISubject<User> _userSubject;
        private readonly IHelpUriProvider _helpUris;
        private readonly IObsazaUriProvider _obsazaUris;
        private readonly IFeedbackUriProvider _feedbackUris;
        private readonly IEmailSupportAddressProvider _emailSupport;
        private readonly ILatestVersionInfoProvider _latestVersionInfo;
        /// <summary>
        /// A set, so adding a session id that is already known changes nothing, and About lists
        /// each id once.
        /// </summary>
        private readonly HashSet<string> _sessionIds = new HashSet<string>();
        /// <summary>
        /// Null until SetKernel runs; Settings and every handler that resolves services dereference
        /// it.
        /// </summary>
        private StandardKernel _kernel;

        public event OnStateChanged StateChanged;

        public User User { get; private set; }

        public ApplicationViewModel(ISubject<User> userSubject, IHelpUriProvider helpUris, IObsazaUriProvider obsazaUris,
            IFeedbackUriProvider feedbackUris, IEmailSupportAddressProvider emailSupport, ILatestVersionInfoProvider latestVersionInfo)
        {
            _userSubject = userSubject;
            _helpUris = helpUris;
            _obsazaUris = obsazaUris;
            _feedbackUris = feedbackUris;
            _emailSupport = emailSupport;
            _latestVersionInfo = latestVersionInfo;
        }

        /// <summary>The kernel the handlers resolve per-data-source services from (they are rebound on data source change).</summary>
        public void SetKernel(StandardKernel kernel)
        {
            _kernel = kernel;
        }

        public IEnumerable<string> GetSessionIds() => _sessionIds;

        public void AddSessionId(string sessionId) => _sessionIds.Add(sessionId);

        /// <summary>
        /// Resolved again on each access, so after ShowDataSources rebinds IApplicationSettings,
        /// later reads see the saved settings.
        /// </summary>
        private IApplicationSettings Settings => _kernel.Get<IApplicationSettings>();

        /// <summary>
        /// Read on each access from the active window's view, so a wizard always receives the slide
        /// that is current when it opens.
        /// </summary>
        private object ActiveSlide => Globals.PowerPointAddin.Application.ActiveWindow.View.Slide;

        /// <summary>LoginState.LoggedIn drives the older RibbonStateManager, which PowerPointRibbon refreshes on StateChanged.</summary>
        private void RaiseStateChanged()
        {
            // The static flag is set before the event is raised, so handlers that query
            // RibbonStateManager already see the new login state.
            Office.BusinessLibrary.Security.LoginState.LoggedIn = User != null;
            StateChanged?.Invoke(this);
        }

        public void ProcessLogin()
        {
            var authenticator = _kernel.Get<IAuthenticator>();
            var dataSource = DataSourceViewModelFactory.Create(Settings.GetSelectedDataSourceSettings());

            // The view is resolved as DorriliaWindow; a binding of another type reaches
            // Authenticate as null.
            if (authenticator.Authenticate(_kernel.Get<IAuthenticationView>() as DorriliaWindow, dataSource))
            {
                User = authenticator.User;
                _userSubject.OnNext(User);
            }

            // Raised even when authentication fails, so the ribbon reflects a state that did not
            // change.
            RaiseStateChanged();
        }

        public void ProcessLogOut()
        {
            // The logout message is published while the old user is still set, and subscribers to
            // the subject then receive null.
            _kernel.Get<IReactiveMessageQueue>().Publish(new TryLogoutMessage());
            User = null;
            _userSubject.OnNext(null);
            RaiseStateChanged();
        }

        /// <summary>
        /// The data sources dialog (as the Excel add-in's ShowDataSources): on OK the chosen data source is published,
        /// which rebinds the clients to its server, and saved in the add-in's settings.
        /// </summary>
        public void ShowDataSources()
        {
            var repository = _kernel.Get<IApplicationSettingsRepository>();
            var settings = repository.LoadSettings();
            // Uses the environment whose name matches the selected universal login environment,
            // else the first one listed, else null when the list is empty.
            var environment = settings.Environments.FirstOrDefault(e => e.Name == settings.SelectedUniversalLoginEnvironment) ?? settings.Environments.FirstOrDefault();
            var viewModel = new DataSourcesViewModel(_kernel.Get<IReactiveMessageQueue>(), DataSourceViewModelFactory.Create(settings.GetSelectedDataSourceSettings()),
                settings.DataSources.Select(DataSourceViewModelFactory.Create), settings.UseUniversalLogin, environment, settings.Environments,
                _kernel.Get<IProxyResolver>(), _kernel.Get<IDataSourceHelper>(), false);

            if (new DataSourcesView { DataContext = viewModel }.ShowDialog() == true)
            {
                // The chosen data source is pushed to its subscribers only when one is selected
                // and universal login is off; the settings below are saved on OK in either case.
                if (viewModel.SelectedDataSource != null && !viewModel.UseUniversalLogin)
                {
                    _kernel.Get<ISubject<IDataSourceSettings>>().OnNext(viewModel.SelectedDataSource);
                }

                repository.SaveDataSourceSettings(viewModel.SelectedDataSource, viewModel.DataSources, viewModel.UseUniversalLogin, viewModel.SelectedUniversalLoginEnvironment);
                // ProcessLogin reads the selected data source from the bound settings.
                _kernel.Rebind<IApplicationSettings>().ToConstant(repository.LoadSettings());
            }

            RaiseStateChanged();
        }

        /// <summary>The connection manager edits the presentation's connections in its data model, which OK writes to the custom XML part.</summary>
        public void ManageConnections()
        {
            var dataSource = _kernel.Get<IDorriliaDataSource>();
            var viewModel = new ConnectionListViewModel(dataSource, PowerPointAddin.DocumentModel.DataModel, new QUATAVIOService(dataSource), PresentationHelper.GetAllDorriliaObjects());
            var dialog = new ConnectionManagerDialog(viewModel);
            // The view model gets its parent dialog before ShowDialog, so it can refer to the
            // window while it is open.
            viewModel.Parent = dialog;
            // Changes are committed only on OK; when the dialog is cancelled the edits stay
            // uncommitted.
            if (dialog.ShowDialog() == true) PowerPointAddin.DocumentModel.CommitChanges();
            RaiseStateChanged();
        }

        public void AddTable() => ShowComponentView(ComponentType.Table, null);

        public void AddChart() => ShowComponentView(ComponentType.Bar, null);

        public void AddText() => ShowComponentView(ComponentType.TextBox, null);

        /// <summary>Reopens the wizard of the selected component's kind, in edit mode (a chart keeps its own type).</summary>
        public void EditComponent()
        {
            // Office collections are 1-based, so index 1 is the first selected shape; the method
            // needs at least one shape to be selected.
            var shape = Globals.PowerPointAddin.Application.ActiveWindow.Selection.ShapeRange[1];
            // A selected shape is matched to a Dorrilia object by its name; a shape that is not
            // linked to one leaves the method with no dialog shown.
            var selected = PresentationHelper.GetAllDorriliaObjects().FirstOrDefault(o => o.ShapeName == shape.Name);

            if (selected == null)
            {
                return;
            }

            if (selected.ObjectType == MsoShapeType.msoChart)
            {
                var chartType = shape.Chart.ChartType;
                // The chart's own type picks the wizard's component type and is passed on, so the
                // edit opens on the same kind of chart.
                ShowComponentView(chartType.ToComponentType(), selected, chartType);
                return;
            }

            // Any linked shape that is not a chart or a table opens the text wizard.
            ShowComponentView(selected.ObjectType == MsoShapeType.msoTable ? ComponentType.Table : ComponentType.TextBox, selected);
        }

        private void ShowComponentView(ComponentType componentType, DorriliaObject selectedObject, XlChartType chartType = XlChartType.xlColumnClustered)
        {
            // The wizard steps load on Application.Current's dispatcher; PowerPoint hosts no WPF application of its own.
            if (System.Windows.Application.Current == null) new System.Windows.Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // The data source and the document's data model are resolved here, once per wizard.
            var dataSource = _kernel.Get<IDorriliaDataSource>();
            var documentCache = PowerPointAddin.DocumentModel.DataModel;

            switch (componentType)
            {
                case ComponentType.Table:
                    // A new table is offered a 400 × 300 area at the top left of the slide.
                    new AddTableView(ActiveSlide, documentCache, new Rect(0, 0, 400, 300), selectedObject, dataSource, Settings).ShowDialog();
                    break;
                case ComponentType.TextBox:
                    new AddTextView(new AddTextWizardViewModel(ActiveSlide, documentCache, selectedObject, componentType, dataSource, Settings)).ShowDialog();
                    break;
                // Every component type other than Table and TextBox is a chart kind, including the
                // Bar type used by AddChart.
                default:
                    new AddChartView(ActiveSlide, documentCache, componentType, selectedObject, chartType, dataSource, Settings).ShowDialog();
                    break;
            }

            // The commit runs once the wizard closes, whatever the wizard's dialog result.
            PowerPointAddin.DocumentModel.CommitChanges();
            RaiseStateChanged();
        }

        /// <summary>
        /// Reads each connection's dimensions once, lists the presentation's linked shapes by model with them; on Refresh
        /// rebuilds the components (ViewModelCommandHelper commits the document on success).
        /// </summary>
        public void Refresh()
        {
            var quatavio = new QUATAVIOService(_kernel.Get<IDorriliaDataSource>());
            var viewData = new Dictionary<int, ExecutedDorriliaConnection>();
            var dorriliaObjects = PresentationHelper.GetAllDorriliaObjects();
            // Only connections that at least one shape in the presentation uses are read; each one
            // is keyed by its id, so its dimensions are fetched once even when several shapes
            // share it.
            foreach (var connection in PowerPointAddin.DocumentModel.DataModel.Connections.Where(c => dorriliaObjects.Any(o => o.ConnectionId == c.Id)))
            {
                var dorriliaConnection = connection.ToDorriliaConnection();
                // Blocks on the server for each connection before the dialog opens, and no
                // cancellation is possible.
                viewData[connection.Id] = new ExecutedDorriliaConnection(dorriliaConnection,
                    quatavio.GetDimensionsAndMembers(dorriliaConnection.WorkspaceId, dorriliaConnection.ModelId, dorriliaConnection.ModuleId, CancellationToken.None), null);
            }
            var viewModel = new RefreshDataViewModel(PowerPointAddin.DocumentModel.DataModel, dorriliaObjects, viewData);
            // The progress dialog is shown modeless and closed right after the refresh call
            // returns, so it stays up only while that call runs.
            if (new RefreshDataView(viewModel).ShowDialog() == true)
            {
                var progressDialog = new ProgressDialog(LocalisedResource.ProgressRefreshData, LocalisedResource.ProgressRefreshingPresentationData);
                progressDialog.Show();
                ViewModelCommandHelper.QUATAVIO_RefreshDataOperation(quatavio, viewModel.Models, progressDialog, viewData, quatavio, CancellationToken.None);
                progressDialog.Close();
            }
            RaiseStateChanged();
        }

        public void ShowHelp() => OpenUri(_helpUris.HelpUri);

        public void ShowObsaza() => OpenUri(_obsazaUris.ObsazaUri);

        /// <summary>
        /// MailtoAddress is used as a format string: {0} receives the product version description
        /// and {1} an empty string.
        /// </summary>
        public void ContactSupport() => OpenUri(string.Format(_emailSupport.MailtoAddress, ProductHelper.ProductDetails.ProductVersionDescription, string.Empty));

        public void TalktoGuru() => OpenUri(_feedbackUris.ShareFeedbackUri);

        public void ClickUpdates() => OpenUri(_latestVersionInfo.LatestVersionInfoUri);

        public void ShowAbout()
        {
            // The About text includes every session id collected through AddSessionId.
            var about = new AboutDialogViewModel(ProductHelper.ProductDetails, _sessionIds);
            DorriliaMessageBox.Show($"{about.AddinTitle}{Environment.NewLine}{about.Copyrights}{Environment.NewLine}{about.MultiLineSessionIDs}", about.DialogTitle);
        }

        /// <summary>Developer-mode button: redraws the ribbon from the current state.</summary>
        public void Test() => RaiseStateChanged();

        /// <summary>
        /// The URI or mailto address goes to Process.Start, which opens it with its associated
        /// handler.
        /// </summary>
        private static void OpenUri(string uri) => Process.Start(uri);

        public void Dispose()
        {
            // Completing the subject tells every subscriber that no more users will be published.
            _userSubject.OnCompleted();
        }
    }
}
