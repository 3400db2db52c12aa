/*
 * Builds the dependency-injection kernel the Excel job tests run against, backed by an in-memory
 * Excel application and a local test server. The constructor starts the server, points
 * XDG_DATA_HOME at a new temporary directory and writes a settings file there that names the
 * server as the selected data source. This all happens before the kernel later loads settings
 * through its repository. It then composes the Ninject modules, binds the inline schedulers, the
 * loaded settings and any proxy settings, and pushes the selected data source into the kernel's
 * subject. Dispose stops the server and removes the directory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Resolvers;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Spreadsheet.Excel;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Ninject;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>
    /// Schedule hands work to Scheduler.Immediate, which runs it on the calling thread and blocks
    /// for any dueTime first. Both InvokeAsync overloads call the delegate before returning a
    /// completed task, so an exception escapes directly instead of faulting the task.
    /// </summary>
    public class InlineTaskScheduler : LocalScheduler, ITaskScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => Scheduler.Immediate.Schedule(state, dueTime, action);
        public Task InvokeAsync(Action action) { action(); return Task.CompletedTask; }
        public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());
    }

    /// <summary>
    /// The kernel of Dorrilia.Plugins.Excel.GUI's Bootstrapper (RegisterModules + the non-WPF part of InitializeSingletons), on the in-memory
    /// Excel, with settings (XDG_DATA_HOME = Mono's LocalApplicationData) whose selected data source is the stand-in server.
    /// </summary>
    public class KernelFixture : IDisposable
    {
        public readonly QuatavioServer.Server Server = new QuatavioServer.Server();
        /// <summary>
        /// A GUID in N format makes the directory unique to each fixture instance, so fixtures
        /// never read each other's settings.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "excel-jobs-" + Guid.NewGuid().ToString("N"));
        public readonly IKernel Kernel;
        public readonly Uri Url;

        /// <summary>
        /// The bypass entry is written as a regular expression, with its dots escaped, for the
        /// loopback address.
        /// </summary>
        public KernelFixture() : this(@"<ProxySupport><SelectedProxy>Override</SelectedProxy><SelectedOverrideProxyName>Corp</SelectedOverrideProxyName>
  <OverrideProxies><ProxySetting Name=""Corp"" Address=""http://proxy.corp.test"" Port=""3128""><BypassList><string>127\.0\.0\.1</string></BypassList></ProxySetting></OverrideProxies></ProxySupport>") { }

        protected KernelFixture(string proxy, string culture = "en-US")
        {
            Url = Server.Start(0);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            var legacy = Directory.CreateDirectory(Path.Combine(Root, "Dorrilia", "ExcelAddIn", "3.4")).FullName;
            File.WriteAllText(Path.Combine(legacy, "Settings.xml"), $@"<DorriliaExcelAddInSettings Encrypted=""false"">{proxy}
  <DataSources Selected=""Local""><DataSource Name=""Local"" QUATAVIO=""{Url}"" IsSSO=""False"" Auth=""{Url}"" Endpoint=""/extensions/0/3/"" /></DataSources>
</DorriliaExcelAddInSettings>");
            // Only the first fixture in a process creates the Excel application. Later fixtures
            // reuse it with whatever workbooks earlier tests left, and the workbook added here
            // gives the first tests an active workbook.
            if (!(ExcelDnaUtil.Application is ApplicationClass))
            {
                var excel = new ApplicationClass();
                ExcelDnaUtil.Application = excel;
                excel.Workbooks.Add();
            }

            var current = CultureInfo.CurrentCulture; // Module's ctor picks the English connection by it (Mono's LANG=C gives the invariant culture)
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Kernel = new StandardKernel(new CoreLibModule(), new ExcelModule(), new ConnectionModule(),
                new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(), new SettingsModule(), new Module(),
                new ProxyResolverModule(), new QuatavioModule(), new Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule());
            CultureInfo.CurrentCulture = current;
            Kernel.Bind<IScheduler>().ToConstant(UiScheduler);
            Kernel.Bind<ITaskScheduler>().ToConstant(UiTaskScheduler);
            var settings = Kernel.Get<IApplicationSettingsRepository>().LoadSettings();
            Kernel.Bind<IApplicationSettings>().ToConstant(settings);
            // Rebind discards what the modules bound for these interfaces. The singleton scope
            // gives every consumer one resolver built from the file's proxy settings.
            if (settings.ProxySettings != null)
            {
                Kernel.Rebind<IProxyResolverSettings>().ToConstant(settings.ProxySettings);
                Kernel.Rebind<IProxyResolver>().To<WebProxyResolver>().InSingletonScope();
            }
            Dorrilia.Plugins.Business.Models.MessageQueueSingleton.Queue = Kernel.Get<IReactiveMessageQueue>(); // as SingletonsProvider does
            // If no data source carries the selected name, FirstOrDefault yields null and null is
            // pushed as it is.
            Kernel.Get<ISubject<IDataSourceSettings>>().OnNext(settings.DataSources.FirstOrDefault(d => d.Name == settings.SelectedDataSourceName));
        }

        /// <summary>What the Bootstrapper binds as IScheduler and ITaskScheduler (its dispatcher's); here inline.</summary>
        protected virtual IScheduler UiScheduler => Scheduler.Immediate;
        /// <summary>
        /// Both scheduler properties are read from the base constructor, so an override runs before
        /// the subclass's own constructor body and must not depend on its fields.
        /// </summary>
        protected virtual ITaskScheduler UiTaskScheduler => new InlineTaskScheduler();

        /// <summary>
        /// Stops the server before the recursive delete removes the settings file and anything
        /// tests wrote under Root.
        /// </summary>
        public void Dispose()
        {
            Server.Stop();
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }
}
