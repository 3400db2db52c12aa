/*
 * Runs add-in jobs end to end through the kernel and local server that KernelFixture shares across
 * these tests. Each test first sets up its inputs: a log config, served feature flags, updater ini
 * files, or the saved proxy settings the fixture holds. It then creates the task that waits for
 * the expected message or value, triggers the job, and awaits the task with a 20-second cap.
 * Creating the waiting task before the trigger means a message published during the triggering
 * call is already being listened for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Ninject;
using Xunit;
using static Dorrilia.Excel.Jobs.Tests.JobSteps;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>One test per add-in job whose logic runs below a window, through the kernel Dorrilia.Plugins.Excel.GUI's Bootstrapper builds.</summary>
    [Collection("excel")]
    public class JobTests : IClassFixture<KernelFixture>
    {
        private readonly KernelFixture _fixture;
        private IKernel Kernel => _fixture.Kernel;
        private IReactiveMessageQueue Queue => Kernel.Get<IReactiveMessageQueue>();

        public JobTests(KernelFixture fixture) => _fixture = fixture;

        /// <summary>
        /// Fails the test if the task is not done within 20 seconds. WhenAny returns whichever task
        /// finishes first, and Assert.Same checks that it is the job's task rather than the delay.
        /// The second await then yields the result or rethrows the task's exception.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(20000)));
            return await task;
        }

        /// <summary>
        /// The outcome of the sign-in is not checked here, so a failed sign-in shows up only
        /// through the assertions that follow.
        /// </summary>
        private Task SignIn() => Kernel.Get<IAuthenticationBasicRepository>().TryAuthenticate("ada@example.test", "ada-pass-1");

        [Fact]
        public async Task LogEntriesReachTheServerLogEndpointAfterSignIn()
        {
            // The config is read from the folder of the test assembly. The AppName property is set
            // before configuring, and the entry is logged only after sign-in.
            var file = new FileInfo(Path.Combine(Path.GetDirectoryName(typeof(JobTests).Assembly.Location), "log4net.config"));
            var log = new LoggingFactory<JobTests>().Create();
            log.TrySetProperty("AppName", "ExcelAddIn");
            Log4NetConfigurator.Configure(file);
            await SignIn();
            log.Info("jobs-test entry");
            // Polls up to 100 times at 200 ms, about 20 seconds in all. ToList takes a fresh
            // snapshot on each pass, and `?.` with `== true` skips events that have no Message.
            for (var i = 0; i < 100 && !_fixture.Server.LogEvents.ToList().Any(e => ((string)e["Message"])?.Contains("jobs-test entry") == true); i++) await Task.Delay(200);
            // Repeats the check outside the loop so that a timeout fails with an assertion rather
            // than passing silently.
            Assert.Contains(_fixture.Server.LogEvents.ToList(), e => ((string)e["Message"])?.Contains("jobs-test entry") == true);
        }

        [Fact]
        public async Task FeatureToggleAndVersionSupportComeFromTheFeatureService()
        {
            // Uses the running assembly's version, so the served deprecation list names exactly
            // this version.
            var version = typeof(Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule).Assembly.GetName().Version;
            // The kernel's FeatureServiceRepositorySwitcher asks LaunchDarkly.
            ServeFlags(Kernel, _fixture.Root, new Dictionary<string, object> { ["writeback.officeaddin.flag"] = false,
                ["excelversionsupport.officeaddin.flag"] = new { deprecated = new[] { new { version = version.ToString(), message = "Please update.", expires = "2027-01-31" } } } });
            Kernel.Get<IFeatureServiceRepository>(); // created eagerly, as the Bootstrapper does
            var deprecated = Queue.MessageStream<ApplicationVersionDeprecatedMessage>().FirstAsync().ToTask();
            // Completes on the first false value of the toggle, which is what the served flag
            // sets.
            var writeBackOff = Kernel.Get<WriteBackFeatureToggle>().FeatureValueStream.Where(on => !on).FirstAsync().ToTask();
            await SignIn();

            // Waiting for the toggle confirms the flags have arrived before the version check
            // reads them.
            await Within(writeBackOff);
            Kernel.Get<IApplicationVersionController>().CheckApplicationVersion();
            // The expected date must match the expires string served in the flag above.
            Assert.Equal(new DateTime(2027, 1, 31), (await Within(deprecated)).DeprecationDate);
        }

        [Fact]
        public async Task CheckForUpdatesAsksTheUpdaterAndPromptsWhenANewerVersionIsOut()
        {
            var bin = Path.GetDirectoryName(typeof(JobTests).Assembly.Location);
            // The ini files are written beside the test assembly. The current version (4.0.0) is
            // lower than the version in the update file (4.1.0), which the URL entry names by its
            // bare file name.
            File.WriteAllText(Path.Combine(bin, "updater.ini"), $"[General]\nApplicationName=Dorrilia\nApplicationVersion=4.0.0\nDownloadsFolder={Path.Combine(_fixture.Root, "downloads")}\nURL=Dorrilia.4_1.GA.txt\n");
            File.WriteAllText(Path.Combine(bin, "Dorrilia.4_1.GA.txt"), "[Update]\nName=Dorrilia\nVersion=4.1.0\nServerFileName=Dorrilia.GA.msi\n");
            var prompt = Queue.MessageStream<ShowUpdateAvailablePromptMessage>().FirstAsync().ToTask();

            Kernel.Get<IUpdatesController>().CheckForUpdates(false, true);

            // A newer version was found, so a prompt of type Normal is expected.
            Assert.Equal(UpdatePromptType.Normal, (await Within(prompt)).PromptType);
        }

        [Fact]
        public void SavedProxySettingsChooseTheNamedProxyButTheLoopbackServerIsBypassed()
        {
            // Resolves a proxy for the fixture's own URL. The result sends an outside host through
            // the configured proxy but bypasses the loopback server itself.
            var proxy = Kernel.Get<IProxyResolver>().ResolveProxy(_fixture.Url.ToString());
            Assert.Equal(new Uri("http://proxy.corp.test:3128"), proxy.GetProxy(new Uri("http://quatavio.test/")));
            Assert.True(proxy.IsBypassed(_fixture.Url));
        }
    }
}
