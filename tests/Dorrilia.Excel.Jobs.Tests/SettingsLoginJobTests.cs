/*
 * Exercises the settings, data source, SSO and universal-login jobs without their windows, on a
 * kernel that also loads the authentication UI module. Each test builds the dialog's view model
 * from kernel services, sets what the user would change and runs the command or handler step the
 * window would trigger. It then checks the result through the kernel: saved settings, the
 * signed-in user or a published message. Browse plays the sign-in browser against the test server,
 * and Within bounds a wait to 20 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Interfaces;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>The kernel with the Bootstrapper's authentication dialog module (Dorrilia.Integrations.Authentication.UI) as well.</summary>
    public class AuthKernelFixture : KernelFixture
    {
        /// <summary>
        /// The module is loaded after the base constructor has built the kernel and pushed
        /// settings, so its bindings join an already configured kernel.
        /// </summary>
        public AuthKernelFixture() => Kernel.Load(new Dorrilia.Integrations.Authentication.UI.Module());
    }

    /// <summary>Settings, data sources, SSO and universal login below their windows: what the AppController handlers do around them.</summary>
    [Collection("excel")]
    public class SettingsLoginJobTests : IClassFixture<AuthKernelFixture>
    {
        private readonly AuthKernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IKernelFacade Facade => Kernel.Get<IKernelFacade>();
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public SettingsLoginJobTests(AuthKernelFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Fails the test if the task is still running after 20 seconds. Otherwise the second await
        /// yields the task's result or rethrows its exception.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(20000)));
            return await task;
        }

        /// <summary>The browser in the sign-in window: the identity provider's page, the user's credentials entered.</summary>
        private static HttpWebResponse Browse(string url)
        {
            // Redirects are not followed so a redirect's Location header stays readable. Clearing
            // the proxy sends the request straight to the server despite the fixture's override
            // proxy. The credentials go in a preemptive Basic header.
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ada@example.test:ada-pass-1"));
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>AppController.ShowSettingsDialog: the active workbook's settings in the view model, OK, saved into the connected workbook.</summary>
        [Fact]
        public async Task SettingsDialogSavesTheEditedWorkbookSettingsAndTheWorkbookReadsThemBack()
        {
            ((Application)ExcelDnaUtil.Application).Workbooks.Add();
            var name = await Kernel.Get<IExcelConnection>().GetNameOfActiveWorkbookAsync();
            var workbooks = Kernel.Get<IConnectedWorkbooksRepository>();
            workbooks.TryGetConnectedWorkbook(name, out var workbook);
            // A workbook with no saved settings falls back to the application-wide workbook
            // settings.
            var current = workbook.WorkbookSettings ?? Kernel.Get<IApplicationSettings>().WorkbookSettings; // FetchDefaultOrSavedWorkbookSettings
            var vm = new SettingsViewModel(Kernel.Get<IApplicationSettingsRepository>(), new WorkbookSettingsViewModel(current.PreserveExcelFormatting,
                current.PreserveExcelFormulas, current.ApplyDorriliaStyling, current.InsertNewMembersOnRefresh, current.DisplayConnectionDetails), name);

            // Both values are flipped from the starting ones, so the asserts can only pass if the
            // saved values were read back.
            vm.WorkbookSettings.PreserveExcelFormulas = !current.PreserveExcelFormulas;
            vm.WorkbookSettings.SuppressZeroes = !current.SuppressZeroes; // a pivot layout switch, saved with the others
            // The command's work runs when its returned observable is subscribed.
            vm.OkCommand.Execute().Subscribe();
            // Saved only when OK set DialogResult and the workbook is still connected, as the
            // handler does.
            if (vm.DialogResult && workbooks.TryGetConnectedWorkbook(name, out workbook))
                workbooks.SaveWorkbookSettings(workbook, vm.WorkbookSettings);

            // The workbook as the add-in reads it when it is opened again.
            Assert.True(Kernel.Get<IWorkbookProxyProvider>().TryGetWorkbookProxy(name, out var proxy));
            Assert.True((await Kernel.Get<ICurrentConnectedWorkbookFactoryProxy>().TryCreateAsync(proxy)).TryGetValue(out var read));
            Assert.Equal(!current.PreserveExcelFormulas, read.WorkbookSettings.PreserveExcelFormulas);
            Assert.Equal(!current.SuppressZeroes, read.WorkbookSettings.SuppressZeroes);
        }

        /// <summary>AppController.ShowDataSources: a data source added in the dialog, OK: pushed (the kernel's clients follow it) and saved.</summary>
        [Fact]
        public async Task AddedDataSourceIsSavedSelectedAndSignInGoesToItsServer()
        {
            // A second server, so its log can show that sign-in went to the newly added data
            // source; it is stopped when the using block ends.
            using (var other = new QuatavioServer.Server())
            {
                var url = other.Start(0).ToString();
                var log = new StringWriter();
                // Synchronized because the server may write to the log from other threads while
                // the test reads it.
                other.Log = TextWriter.Synchronized(log);
                var repository = Kernel.Get<IApplicationSettingsRepository>();
                var settings = repository.LoadSettings();
                var vm = new DataSourcesViewModel(Queue, DataSourceViewModelFactory.Create(settings.GetSelectedDataSourceSettings()),
                    settings.DataSources.Select(DataSourceViewModelFactory.Create), settings.UseUniversalLogin, settings.Environments.FirstOrDefault(),
                    settings.Environments, Facade.ProxyResolver, Kernel.Get<IDataSourceHelper>(), Kernel.Get<FrontdoorSettingsToggle>().FeatureValue);

                vm.AddDataSourceCommand.Execute(null);
                vm.SelectedDataSource = vm.DataSources.Last();
                vm.SelectedDataSource.Name = "Local"; // taken: the dialog makes it unique
                ((DataSourceSettingsViewModel)vm.SelectedDataSource).QuatavioServer = url;
                Assert.Equal("Local (1)", vm.SelectedDataSource.Name);
                // Setting the server address also filled in the auth server with the same URL.
                Assert.Equal(url, vm.SelectedDataSource.AuthServer);
                // Pushed before saving, so the kernel's clients already talk to the new server
                // when sign-in runs.
                Kernel.Get<ISubject<IDataSourceSettings>>().OnNext(vm.SelectedDataSource);
                repository.SaveDataSourceSettings(vm.SelectedDataSource, vm.DataSources, vm.UseUniversalLogin, vm.SelectedUniversalLoginEnvironment);

                var saved = repository.LoadSettings();
                Assert.Equal("Local (1)", saved.SelectedDataSourceName);
                Assert.Equal(url, saved.GetSelectedDataSourceSettings().QuatavioServer);
                // Sign-in and the user lookup must reach the second server, which its log confirms
                // with a request on the user path.
                Assert.True(await Facade.AuthenticationBasicRepository.TryAuthenticate("ada@example.test", "ada-pass-1"));
                Assert.Equal("Ada", (await Facade.UserRepository.Read()).Forename);
                Assert.Contains("GET /extensions/0/3/user ", log.ToString());
            }
        }

        /// <summary>
        /// The test expects nothing to listen on port 1 of the loopback address, so the connection
        /// test fails and reports the status name as its message.
        /// </summary>
        [Fact]
        public async Task ConnectionTestOfAServerAddressNobodyAnswersShowsTheFailure()
        {
            var settings = Kernel.Get<IApplicationSettingsRepository>().LoadSettings();
            var vm = new DataSourcesViewModel(Queue, DataSourceViewModelFactory.Create(settings.GetSelectedDataSourceSettings()),
                settings.DataSources.Select(DataSourceViewModelFactory.Create), false, null, settings.Environments, Facade.ProxyResolver,
                Kernel.Get<IDataSourceHelper>(), false);
            ((DataSourceSettingsViewModel)vm.SelectedDataSource).QuatavioServer = "http://127.0.0.1:1/";

            vm.ConnectionTestCommand.Execute(null);

            // The command runs asynchronously, and the validity flag stays null until its result
            // is known.
            await Until(() => vm.IsQUATAVIOServerTestValid != null);
            Assert.False(vm.IsQUATAVIOServerTestValid);
            Assert.Equal(WebExceptionStatus.ConnectFailure.ToString(), vm.QUATAVIOServerTestMessage);

            // An address left empty is a failed test too.
            ((DataSourceSettingsViewModel)vm.SelectedDataSource).QuatavioServer = "";
            vm.ConnectionTestCommand.Execute(null);
            // The flag may still hold the first run's false, so the wait also requires the second
            // test to have finished.
            await Until(() => vm.IsQUATAVIOServerTestValid != null && !vm.IsConnectionTestInProgress);
            Assert.False(vm.IsQUATAVIOServerTestValid);
        }

        /// <summary>AppController.TryUserLogin for a basic data source (JobSteps.SignIn, with which CreateConnection signs in): the view model
        /// LoginView is given gives the user's workspaces to the access check refresh and pivot make (BaseProgressViewModel, AppController).</summary>
        [Fact]
        public async Task BasicSignInGivesTheUserAccessToTheirWorkspaces()
        {
            var (_, connection) = await CreateConnection(Kernel);

            // The workspaces fetched at sign-in include the connection's, so the access check that
            // refresh and pivot make passes.
            Assert.True(Kernel.Get<IWorkspaceAccessProvider>().CheckUserAccess(connection));
        }

        /// <summary>AppController.TryUserLogin for an SSO data source: the SSO window's browser ends on the page holding the token, which it hands to the view model.</summary>
        [Fact]
        public async Task SsoSignInTakesTheTokenFromTheBrowsersLastPage()
        {
            // A copy of the selected data source as a view model, switched to SSO with its sign-in
            // path on the fixture's server. It is pushed so the kernel's repositories use it.
            var source = DataSourceViewModelFactory.Create(Kernel.Get<IApplicationSettings>().GetSelectedDataSourceSettings());
            source.IsSso = true;
            source.AuthSsoServer = _fixture.Url + "sso/saml";
            Kernel.Get<ISubject<IDataSourceSettings>>().OnNext(source);
            var vm = new SsoAuthViewModel(Facade.AuthenticationSsoRepository, Facade.UserRepository, Facade.FetchWorkspaceRepository(), source,
                Kernel.Get<Dorrilia.Integrations.Common.Interfaces.ILoggingFactory<SsoAuthViewModel>>(), Kernel.Get<IWorkspaceAccessProvider>());

            string page;
            using (var response = Browse(vm.FrontDoor)) page = new StreamReader(response.GetResponseStream()).ReadToEnd();
            // The token is the first, shortest run between pre tags, HTML-decoded because the page
            // escapes it.
            Assert.True(await vm.TryInitialiseTokenFromResponseAsync(WebUtility.HtmlDecode(Regex.Match(page, "<pre>(.*?)</pre>").Groups[1].Value)));

            Assert.Equal("Ada", vm.User.Forename);
            Assert.Equal("Ada", (await Facade.UserRepository.Read()).Forename);
        }

        /// <summary>Universal login (TryUniversalLoginMessage → ViewFactoryBase → the facade's dialog view model factory → WebView2Host) and logout.</summary>
        [Fact]
        public async Task UniversalLoginExchangesTheCodeTheLoginPagePostsAndSignsTheUserIn()
        {
            // TrimEnd drops the trailing slash for the base and auth URLs. The login and features
            // URLs keep the string as it is.
            var server = _fixture.Url.ToString();
            var environment = new EnvironmentSettings { Name = "Local UL", BaseUrl = server.TrimEnd('/'), AuthBaseUrl = server.TrimEnd('/'), AuthClientId = "excel",
                UniversalLoginBaseUrl = server, QuatavioIngressPath = "/extensions/0/3/", FeaturesUrl = server };
            Kernel.Get<ISubject<IEnvironmentSettings>>().OnNext(environment);
            var facade = Kernel.Get<IExcelViewModelFactoryFacade>();
            var login = facade.UniversalLoginDialogViewModelFactory.Create(new TryUniversalLoginMessage(null, environment));
            // Both waits subscribe before the login starts, since ToTask subscribes at once, so
            // the first user and result published are not missed.
            var user = Kernel.Get<IObservable<User>>().Where(u => u != null).FirstAsync().ToTask();
            var result = Queue.MessageStream<AuthenticationResultMessage>().FirstAsync().ToTask();

            // The sign-in page redirects to login-end.html with a code, which that page posts to the window.
            using (var response = Browse(login.Uri.ToString()))
                login.WebView2MessageQueue.OnNext($"{{\"status\":\"success\",\"code\":\"{Regex.Match(response.Headers["Location"], "code=(\\w+)").Groups[1].Value}\"}}");

            // The message handed to the window carries the code from the redirect's Location
            // header, the run of word characters after code=. The dialog is expected to exchange
            // it, then publish the result and the user.
            Assert.True((await Within(result)).Success);
            Assert.Equal("Ada", (await Within(user)).Forename);

            // A logout dialog for the same environment, completed by posting a success message
            // straight to its queue with no browser involved.
            var logout = facade.UniversalLogoutDialogViewModelFactory.Create(new TryUniversalLogoutMessage(null, environment));
            var loggedOut = Queue.MessageStream<LogoutResultMessage>().FirstAsync().ToTask();
            logout.WebView2MessageQueue.OnNext("{\"status\":\"success\"}");
            Assert.True((await Within(loggedOut)).Success); // AppController then runs LogoutUser(true)
        }
    }
}
