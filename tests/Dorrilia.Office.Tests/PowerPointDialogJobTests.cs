/*
 * Runs the PowerPoint add-in's ribbon jobs that sit behind dialogs without opening their WPF
 * windows, performing the steps the handler takes around each window and then checking the
 * outcome. The data source test writes a legacy settings file under a temporary XDG_DATA_HOME and
 * starts a local Quatavio server. It builds the add-in's kernel and pushes the chosen data source
 * through the kernel's ISubject<IDataSourceSettings>, so that the data clients follow it. The
 * connection test stores a serialised DocumentCache in a presentation's custom XML part and has
 * the add-in read it back. The help test puts one shell script per page on PATH, so that opening a
 * URL leaves a line in a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.Addin.Interfaces.Providers;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.PowerPointAddIn.UI.Logic;
using Microsoft.Office.Interop.PowerPoint;
using Ninject;
using Xunit;

namespace Dorrilia.Office.Tests
{
    /// <summary>
    /// The PowerPoint ribbon jobs whose window (WPF) can't open under Mono: each test does what ApplicationViewModel's handler
    /// does around the window, with the classes the add-in's kernel (Dorrilia.PowerPointAddIn Bootstrapper's modules) creates.
    /// </summary>
    [Collection("powerpoint")] // one PowerPoint application (Globals) for all
    public class PowerPointDialogJobTests
    {
        /// <summary>
        /// Each call builds a fresh kernel with the same modules. The "PowerPointAddin" name passed
        /// to SettingsModule matches the folder under which the first test places its legacy
        /// Settings.xml.
        /// </summary>
        private static StandardKernel Kernel() => new StandardKernel(new Dorrilia.CoreLib.CoreLibModule(), new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(),
            new Dorrilia.Integrations.Common.Settings.SettingsModule("PowerPointAddin"), new Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule(),
            new Dorrilia.Extensions.ProxyResolver.ProxyResolverModule(), new Dorrilia.PowerPointAddIn.BindingModules.PPTQuatavioModule(), new Dorrilia.PowerPointAddIn.NinjectBindings());

        [Fact]
        public void Data_source_chosen_in_the_dialog_is_saved_in_the_add_in_settings_and_the_clients_go_to_its_server()
        {
            var server = new QuatavioServer.Server();
            // For a root address, AbsoluteUri ends in '/'. That form goes into the second data
            // source's XML, and the final assertion compares against it with the slash trimmed.
            var url = server.Start(0).AbsoluteUri;
            // A Guid in "N" format (32 hex digits, no dashes) gives each run its own folder, which
            // the finally block removes.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ppt-dialogs-" + Guid.NewGuid().ToString("N"))).FullName;
            // The legacy file sits in a version-numbered folder below the add-in's folder. The
            // repository's first load reads and upgrades it.
            var legacy = Directory.CreateDirectory(Path.Combine(root, "Dorrilia", "PowerPointAddin", "3.4")).FullName;
            // "Old" starts out selected, so later reads that succeed against url show the
            // selection really changed.
            File.WriteAllText(Path.Combine(legacy, "Settings.xml"), $@"<DorriliaExcelAddInSettings Encrypted=""false""><DataSources Selected=""Old"">
  <DataSource Name=""Old"" QUATAVIO=""http://127.0.0.1:9/"" IsSSO=""False"" Auth=""http://127.0.0.1:9/"" Endpoint=""/extensions/0/3/"" />
  <DataSource Name=""Stand-in"" QUATAVIO=""{url}"" IsSSO=""False"" Auth=""{url}"" Endpoint=""/extensions/0/3/"" /></DataSources></DorriliaExcelAddInSettings>");
            // This is set before the kernel and repository are created, so the settings folder
            // resolves under root when the settings are loaded.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root); // Mono's LocalApplicationData
            try
            {
                var kernel = Kernel();
                var repository = kernel.Get<IApplicationSettingsRepository>();
                var settings = repository.LoadSettings();
                kernel.Get<ISubject<IDataSourceSettings>>().OnNext(settings.GetSelectedDataSourceSettings()); // as Bootstrapper starts

                // ShowDataSources: the dialog's view model as the handler makes it; the user picks the other data source and clicks OK.
                var vm = new DataSourcesViewModel(kernel.Get<IReactiveMessageQueue>(), DataSourceViewModelFactory.Create(settings.GetSelectedDataSourceSettings()),
                    settings.DataSources.Select(DataSourceViewModelFactory.Create), settings.UseUniversalLogin, null, settings.Environments,
                    kernel.Get<IProxyResolver>(), kernel.Get<IDataSourceHelper>(), false);
                // Single picks the second data source by name and throws if loading dropped it or
                // produced two.
                vm.SelectedDataSource = vm.DataSources.Single(d => d.Name == "Stand-in");
                // The clients resolved after this follow the pushed value. The save on the next
                // line writes the choice to disk, and the reload at the end checks it.
                kernel.Get<ISubject<IDataSourceSettings>>().OnNext(vm.SelectedDataSource);
                repository.SaveDataSourceSettings(vm.SelectedDataSource, vm.DataSources, vm.UseUniversalLogin, vm.SelectedUniversalLoginEnvironment);

                // Both calls go to the data source last pushed on the subject, so their success
                // shows the clients moved to url.
                Assert.True(kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1").Result);
                Assert.Equal("Ada", kernel.Get<IUserRepository>().Read(default).Result.Forename);
                var saved = repository.LoadSettings().GetSelectedDataSourceSettings();
                Assert.Equal(new[] { "Stand-in", url.TrimEnd('/') }, new[] { saved.Name, saved.QuatavioServer });
            }
            finally
            {
                // Runs even when an assertion fails, so the server stops and the temporary tree is
                // deleted recursively.
                server.Stop();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Connection_manager_lists_the_connections_stored_in_the_presentation()
        {
            var powerPoint = new Application();
            var presentation = powerPoint.Presentations.Add();
            presentation.Slides.Add(1, PpSlideLayout.ppLayoutBlank);
            var stored = new DocumentCache();
            stored.Connections.Add(new DocumentConnection { Id = 1, Connection = "Sales", View = "Revenue by month" });
            stored.Connections.Add(new DocumentConnection { Id = 2, Connection = "Costs", View = "Cost centres" });
            // The cache is serialised to XML and stored as a custom XML part, the form the add-in
            // reads when it loads a presentation.
            CustomPartsController.AddCustomXmlPartToPresentation(presentation, SerialisationHelper.SerialiseToXml(stored));

            // The add-in reads the part into its data model when the presentation opens; ManageConnections hands that model to
            // ConnectionListViewModel (its Window-typed Parent keeps the class from loading under Mono), whose list its base builds.
            new Dorrilia.PowerPointAddIn.PowerPointAddin(powerPoint).LoadDocumentModel(presentation);
            // LoadDocumentModel fills the shared PowerPointConnectionHelper.Instance cache, which
            // this view model is given.
            var list = new BasicConnectionListViewModel(PowerPointConnectionHelper.Instance.DocumentCache);
            // Each entry is rendered as "Connection:View" and compared in order, so the list must
            // keep the insertion order of the stored connections.
            Assert.Equal(new[] { "Sales:Revenue by month", "Costs:Cost centres" }, list.ConnectionsList.Select(c => c.ConnectionName + ":" + c.ViewName));
        }

        /// <summary>The help, online guide, support mail, feedback and latest-version buttons (ApplicationViewModel's handlers) open their
        /// pages. Mono here opens no URL through a desktop handler: its Process.Start looks the URL up as a program on PATH, so each page
        /// is put there as a program that notes it was opened.</summary>
        [Fact]
        public void Help_and_support_buttons_open_their_pages()
        {
            // Only the add-in's own bindings are loaded; they supply the URI providers and
            // ApplicationViewModel used here.
            var kernel = new StandardKernel(new Dorrilia.PowerPointAddIn.NinjectBindings());
            // MailtoAddress is used as a format string, filled with the product version
            // description and an empty string. The opened page must equal that result.
            var pages = new[] { kernel.Get<IHelpUriProvider>().HelpUri, kernel.Get<IObsazaUriProvider>().ObsazaUri,
                string.Format(kernel.Get<IEmailSupportAddressProvider>().MailtoAddress, ProductHelper.ProductDetails.ProductVersionDescription, string.Empty),
                kernel.Get<IFeedbackUriProvider>().ShareFeedbackUri, kernel.Get<ILatestVersionInfoProvider>().LatestVersionInfoUri };
            var bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ppt-pages-" + Guid.NewGuid().ToString("N"))).FullName;
            var opened = Path.Combine(bin, "opened");
            foreach (var page in pages.Select(p => Path.Combine(bin, p.Replace("://", ":/"))))
            {
                // Creates the folders implied by the URL's path segments before the script is
                // written.
                Directory.CreateDirectory(Path.GetDirectoryName(page));
                // Each script appends $0, the path it was launched by, to the shared "opened"
                // file. The assertion expects that path to be bin + "/" + the unchanged URL.
                File.WriteAllText(page, $"#!/bin/sh\necho \"$0\" >> '{opened}'\n");
                // chmod runs without the shell and is awaited, so every script is executable
                // before any button runs.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", $"+x \"{page}\"") { UseShellExecute = false }).WaitForExit();
            }
            // bin is prepended with the Unix ':' separator, so the lookup finds these scripts
            // before anything else on PATH.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

            var app = kernel.Get<Dorrilia.PowerPointAddIn.ApplicationViewModel>();
            app.ShowHelp();
            app.ShowObsaza();
            app.ContactSupport();
            app.TalktoGuru();
            app.ClickUpdates();

            // The scripts run as separate processes, so this polls up to 100 times at 100 ms
            // (about 10 s) until the file holds one line per page.
            for (var i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < pages.Length); i++) System.Threading.Thread.Sleep(100);
            // A missing file yields an empty array, so the assertion reports the unopened pages
            // instead of throwing here.
            var openedPages = File.Exists(opened) ? File.ReadAllLines(opened) : new string[0];
            // bin is deleted before the assertion, so it is removed even when the test fails.
            Directory.Delete(bin, true);
            // Both sides are sorted because the five processes may finish and write in any order.
            Assert.Equal(pages.Select(p => bin + "/" + p).OrderBy(p => p), openedPages.OrderBy(p => p));
        }
    }
}
