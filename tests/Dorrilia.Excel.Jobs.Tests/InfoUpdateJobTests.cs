/*
 * Drives ribbon buttons of the info and update area through their view-model commands on a kernel
 * shared across the class, and checks the messages they put on the reactive message queue. Each
 * test subscribes for the message it expects before running the command, waits for it with a
 * 20-second limit, and then runs the steps the message handlers would run by hand, since those
 * handlers' classes can't be built under Mono. The effects are then read back from settings,
 * workbook properties, files written by stub scripts and the updater's ini file. Opening a link is
 * observed through shell scripts placed on PATH.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon.Buttons;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>About, email support, what's new, workbook upgrade/backup, update on close and the help links, below their windows.</summary>
    [Collection("excel")]
    public class InfoUpdateJobTests : IClassFixture<KernelFixture>
    {
        /// <summary>The session ids AppController (the kernel's ISessionManager, which can't be built under Mono) keeps.</summary>
        private class SessionIds : List<string>, ISessionManager
        {
            /// <summary>
            /// The list itself is the sequence of ids, so ids come back in the order they were
            /// added.
            /// </summary>
            public IEnumerable<string> GetSessionIds() => this;
            public void AddSessionId(string sessionId) => Add(sessionId);
        }

        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty SessionIds
        /// while the kernel fixture is shared.
        /// </summary>
        public InfoUpdateJobTests(KernelFixture fixture)
        {
            _fixture = fixture;
            Kernel.Rebind<ISessionManager>().ToConstant(new SessionIds());
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // If the 20-second delay finishes first, Assert.Same fails, so a message that never
            // comes fails the test instead of hanging it.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(20000)));
            return await task;
        }

        /// <summary>
        /// ToTask subscribes at once, so calling this before running a command catches a message
        /// the command publishes synchronously.
        /// </summary>
        private Task<T> Next<T>() => Queue.MessageStream<T>().FirstAsync().ToTask();

        /// <summary>Mono here opens no URL through a desktop handler: its Process.Start looks the URL up as a program on PATH. The page
        /// is put there as a program that notes it was opened; returns the file it notes to.</summary>
        private string Openable(string uri)
        {
            var bin = Path.Combine(_fixture.Root, "bin");
            var page = Path.Combine(bin, uri.Replace("://", ":/"));
            var opened = Path.Combine(_fixture.Root, "opened");
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            // The script appends $0, the name it was run as, as one line to the opened file;
            // callers wait for the trailing newline before reading it.
            File.WriteAllText(page, $"#!/bin/sh\necho \"$0\" >> '{opened}'\n");
            // Waits for chmod so the script is executable before anything tries to run it.
            Process.Start(new ProcessStartInfo("chmod", $"+x \"{page}\"") { UseShellExecute = false }).WaitForExit();
            // Puts bin first on PATH; the change applies to the whole process and stays for later
            // tests.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            return opened;
        }

        [Fact]
        public async Task AboutDialogShowsTheAddInAndExcelVersions()
        {
            // Subscribed before Execute so the message raised by the command is not missed.
            var shown = Next<ShowAboutDialogMessage>();
            ((ICommand)Kernel.Get<AboutButtonViewModelFactory>().Create().Command).Execute(null);
            await Within(shown);

            var about = Kernel.Get<IAboutDialogViewModelFactory>().Create();

            var versions = Kernel.Get<IApplicationVersionController>();
            // The first component's support check is filled in asynchronously, so its value is
            // only read once IsSupported is set.
            await Until(() => about.Components[0].IsSupported != null);
            Assert.Equal(versions.CurrentApplicationVersion().ToString(), about.Components[0].Value);
            Assert.Contains(about.Components, c => c.Value == "16.0");
        }

        [Fact]
        public async Task EmailSupportAddressesSupportWithTheAddInVersionAndFallsBackToMailto()
        {
            var requested = Next<EmailSupportMessage>();
            ((ICommand)Kernel.Get<EmailSupportButtonViewModelFactory>().Create().Command).Execute(null);
            var m = await Within(requested);

            Assert.Equal("support@vendor.example", m.EmailAddress);
            Assert.StartsWith($"Excel Add-in {AppController.Version.Major}.{AppController.Version.Minor} (", m.Subject);
            Assert.Contains("- Add In Version:  " + AppController.VersionString, m.Body);
            // As AppController.EmailSupport: no MAPI mail client here, so the mail opens as a mailto link.
            Assert.False(Kernel.Get<IDorriliaEmailSender>().TrySendMail(m.EmailAddress, m.Subject, m.Body, m.AttachmentFileNames));
            // MailToAddress is a format string that takes the subject and body.
            var mailto = new Uri(string.Format(m.MailToAddress, m.Subject, m.Body));
            Assert.Equal("mailto", mailto.Scheme);
            // Building the Uri escapes the subject's spaces as %20.
            Assert.Contains("subject=Excel%20Add-in", mailto.AbsoluteUri);
        }

        [Fact]
        public async Task WhatsNewOpensTheNewsAndClearsTheNotificationBadges()
        {
            var menu = (Dorrilia.Plugins.Excel.GUI.ViewModels.RibbonMenuViewModel)Kernel.Get<WhatsNewMenuViewModelFactory>().Create();
            var button = Kernel.Get<WhatsNewButtonViewModelFactory>().Create();
            // Both badges must be set beforehand, or the later checks that they are cleared would
            // prove nothing.
            Assert.True(menu.HasNotification && menu.HasSubMenuItemNotification2);

            var opened = Openable(new LimitsValueProvider().WhatsNewUri);
            var asked = Next<WhatsNewMessage>();
            ((ICommand)button.Command).Execute(null);
            await Within(asked);
            // AppController's handler of it runs WhatsNew (on an AppController given the fields it reads: its constructor can't run under Mono).
            var controller = Controller(Kernel, "_limitsValueProvider", "_messageQueue", "_applicationSettingsRepository");
            controller.WhatsNew();

            await Until(() => File.Exists(opened) && File.ReadAllText(opened).EndsWith("\n"));
            Assert.EndsWith("/" + new LimitsValueProvider().WhatsNewUri, File.ReadAllText(opened).Trim());
            // Running WhatsNew clears the button and menu badges and the saved notification flag.
            Assert.False(button.HasNotification || menu.HasNotification);
            Assert.False(Kernel.Get<IApplicationSettingsRepository>().LoadSettings().HasWhatsNewNotification);
        }

        [Fact]
        public void EveryHelpAndFeedbackLinkOnTheRibbonOpensItsPage()
        {
            Kernel.Get<RibbonBuilder>().Build();
            var uris = new List<string>();
            // The subscription is disposed after the loop, so only the URIs from these clicks are
            // collected, in click order.
            using (Queue.MessageStream<OpenUriMessage>().Subscribe(m => uris.Add(m.Uri)))
                foreach (var id in new[] { "helpBtn", "obsazaBtn", "extensionsInfoBtn", "askTheCommunityBtn", "provideFeedbackBtn", "shareFeedbackBtn", "suggestIdeasBtn", "userResearchBtn" })
                    Assert.True(Kernel.Get<IRibbonAdapter>().TryOnAction(id));

            var links = new LimitsValueProvider();
            // provideFeedbackBtn and shareFeedbackBtn both open ShareFeedbackUri, so it appears
            // twice.
            Assert.Equal(new[] { links.HelpUri, links.OnlineHelpUri, links.ExtensionsInfoUri, links.AskTheCommunityUri, links.ShareFeedbackUri, links.ShareFeedbackUri, links.SuggestIdeasUri, links.UserResearchUri }, uris);
        }

        [Fact]
        public async Task LegacyWorkbookIsBackedUpAndUpgradedByTheUpgradeDialog()
        {
            var path = Path.Combine(_fixture.Root, "Legacy.xlsx");
            // Plain text is enough here; the backup check below compares this exact content.
            File.WriteAllText(path, "legacy workbook");
            var book = ((Application)ExcelDnaUtil.Application).Workbooks.Open(path).Name;
            // The first worksheet of the workbook just opened, which receives the legacy
            // connection property.
            var sheet = Kernel.Get<IWorkbookTracker>().GetCurrentWorkbookProxy().WorksheetProxies.First().Id;
            var connection = Guid.NewGuid();
            await Kernel.Get<IWorkbookPropertyRepository<object>>().CreateOrUpdatePropertyAsync(book, "DorriliaSettings", "{\"PreserveExcelFormatting\":true}");
            await Kernel.Get<IWorksheetPropertyRepository<object>>().TryCreateOrUpdatePropertyAsync(sheet, "Dorrilia", "{\"ID\":\"" + connection + "\"}");
            var button = Kernel.Get<WorkbookUpdateButtonViewModelFactory>().Create();
            // The button only shows once the workbook has been found to need an upgrade, which
            // happens asynchronously.
            await Until(() => button.IsVisible);
            var shown = Next<ShowWorkbookUpgradeMessage>();
            ((ICommand)button.Command).Execute(null);
            var m = await Within(shown);

            // The dialog's view model (WorkbookBackupDialogViewModel) names System.Windows.Visibility, which Mono lacks;
            // its OK action (backup ticked by default), as WorkbookUpgradeViewModelFactory.TryBackupAndUpgradeAsync runs it:
            Assert.True((await Kernel.Get<IWorkbookVersionDetector>().TryGetVersionAsync(m.WorkbookProxy)).TryGetValue(out var version));
            Assert.True(Kernel.Get<IBackupCreator>().TryCreateBackup(m.WorkbookProxy.FullFilePath, out var backup));
            Assert.True((await Kernel.Get<IConnectedWorkbookUpgrader>().TryUpgradeAsync(m.WorkbookProxy, version)).TryGetValue(out var upgraded));

            // A workbook holding only legacy properties is detected as major version 0.
            Assert.Equal(0, version.Major);
            // The backup is a copy of the file on disk, so it holds the text written above.
            Assert.Equal("legacy workbook", File.ReadAllText(backup));
            // The upgrade turns the sheet's legacy property into a connection with the same ID.
            Assert.Equal(connection, ((Dorrilia.Integrations.Connection.DorriliaConnection)upgraded.ConnectedSheets.Single().Connections.Single()).ID);
            Assert.True((await Kernel.Get<IWorkbookPropertyRepository<object>>().TryReadPropertyAsync(book, "WorkbookVersion")).Success);
        }

        [Fact]
        public async Task EndOfLifeVersionPromptsAnUpdateThatTheUpdaterInstallsWhenExcelCloses()
        {
            var bin = Path.GetDirectoryName(typeof(InfoUpdateJobTests).Assembly.Location);
            var ini = Path.Combine(bin, "updater.ini");
            // The updater's ini sits next to the test assembly; it reports 4.0.0 as installed and
            // points at a local file that offers 4.1.0.
            File.WriteAllText(ini, $"[General]\nApplicationName=Dorrilia\nApplicationVersion=4.0.0\nDownloadsFolder={Path.Combine(_fixture.Root, "downloads")}\nURL=Dorrilia.4_1.GA.txt\n");
            File.WriteAllText(Path.Combine(bin, "Dorrilia.4_1.GA.txt"), "[Update]\nName=Dorrilia\nVersion=4.1.0\nServerFileName=Dorrilia.GA.msi\n");
            // The running assembly's own version is listed as end-of-life, so the version check
            // flags it.
            var version = typeof(Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule).Assembly.GetName().Version;
            var asked = Next<CheckApplicationVersionMessage>();
            var endOfLife = Next<ApplicationVersionEndOfLifeMessage>();
            ServeFlags(Kernel, _fixture.Root, new Dictionary<string, object> { ["excelversionsupport.officeaddin.flag"] =
                new { eolVersions = new[] { new { version = version.ToString(), message = "No longer supported.", expires = "2026-11-30" } } } });
            Kernel.Get<IFeatureServiceRepository>(); // created eagerly, as the Bootstrapper does
            await Kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1");
            await Within(asked); // the feature repository's, once the tenant's flags are in; AppController's handler runs the check:
            Kernel.Get<IApplicationVersionController>().CheckApplicationVersion();
            var m = await Within(endOfLife);

            // As AppController.HandleEolMessage and ExcelViewFactory; the user picks "Upgrade" (install when Excel closes).
            var prompt = Kernel.Get<IUpdateAvailablePromptViewModelFactory>().Create(vm =>
            {
                // The prompt is filled from the end-of-life message, as the handler would fill it.
                vm.PromptType = UpdatePromptType.Deprecated;
                vm.DeprecationDate = m.DeprecationDate;
                vm.CanPerformUpdates = m.CanPerformUpdates;
            });
            var onClose = Next<UpdateAddinAfterCloseMessage>();
            // The default command is the Upgrade choice, which asks for the install to run when
            // Excel closes.
            prompt.Commands.Single(c => c.IsDefault).Command.Execute(null);
            await Within(onClose);
            var updates = Kernel.Get<IUpdatesController>();
            updates.SetDownloadUpdatesFlag(); // AppController's handler
            updates.HandleUpdates(); // Ribbon.OnBeginShutdown

            // The expiry text from the flag comes back parsed as DeprecationDate.
            Assert.Equal(new DateTime(2026, 11, 30), m.DeprecationDate);
            // The updater rewrites the installed version in the ini once the update is applied.
            await Until(() => File.ReadAllText(ini).Contains("ApplicationVersion=4.1.0"));
            ((Application)ExcelDnaUtil.Application).Workbooks.Add(); // Excel was closed for the install
        }
    }
}
