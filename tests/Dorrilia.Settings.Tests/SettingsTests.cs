/*
 * Tests loading and upgrading the add-in's settings files under a temporary XDG_DATA_HOME. The
 * constructor points that variable at a folder unique to the test instance and builds a kernel
 * from the settings and common modules, with a test logging factory. Dispose deletes the folder.
 * The tests write legacy XML into version folders, or a version 1.0 file, then check what the
 * repository or upgrader returns: merged data sources, kept features, encrypted saving and default
 * values.
 */
using System;
using System.IO;
using System.Linq;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Ninject;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Ninject;
using Xunit;

namespace Dorrilia.Settings.Tests
{
    /// <summary>
    /// Creates each logging proxy with a new ProcessLogGenerator, named by T or by T2.
    /// </summary>
    public class TestLoggingFactory<T> : ILoggingFactory<T>
    {
        public ILoggingProxy Create() => new LoggingProxy(new ProcessLogGenerator(), typeof(T));
        public ILoggingProxy Create<T2>() => new LoggingProxy(new ProcessLogGenerator(), typeof(T2));
    }

    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" format makes this folder unique to each test instance.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IKernel _kernel;

        public SettingsTests()
        {
            // The settings folder is LocalApplicationData/Dorrilia/ExcelAddIn, which Mono reads from XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _root);
            _kernel = new StandardKernel(new SettingsModule(), new IntegrationsCommonModule());
            // Binding the open generic type lets any ILoggingFactory<X> resolve to
            // TestLoggingFactory<X>.
            _kernel.Bind(typeof(ILoggingFactory<>)).To(typeof(TestLoggingFactory<>));
        }

        public void Dispose()
        {
            // Checked first because a test may end without having created the folder.
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        private string SettingsFolder => Path.Combine(_root, "Dorrilia", "ExcelAddIn");

        [Fact]
        public void LegacySettingsAreUpgradedSavedEncryptedAndLoadedAgain()
        {
            // The legacy file goes in a version-numbered folder under the settings folder.
            var legacyFolder = Directory.CreateDirectory(Path.Combine(SettingsFolder, "3.4")).FullName;
            File.WriteAllText(Path.Combine(legacyFolder, "Settings.xml"), @"<DorriliaExcelAddInSettings Encrypted=""false"">
  <DefaultWorkbookSettings PreserveExcelFormulas=""True"" />
  <DataSources Selected=""DefaultSSO"">
    <DataSource Name=""DefaultBasic"" QUATAVIO=""https://basic.test/"" IsSSO=""False"" Auth=""https://auth.test"" Reset=""https://reset.test"" />
    <DataSource Name=""DefaultSSO"" QUATAVIO=""https://sso.test"" IsSSO=""True"" Auth=""https://idp.test"" FriendlyName=""acme"" />
    <DataSource Name=""Mine"" QUATAVIO=""http://127.0.0.1:1"" IsSSO=""False"" Auth=""http://127.0.0.1:1"" />
  </DataSources>
  <Features><Feature Name=""WriteBack"" Enabled=""False"" /></Features>
</DorriliaExcelAddInSettings>");

            var settings = _kernel.Get<IApplicationSettingsRepository>().LoadSettings();

            // DefaultBasic and DefaultSSO merge into "Default", which keeps the SSO mode that was selected.
            var selected = settings.GetSelectedDataSourceSettings();
            Assert.Equal("Default", selected.Name);
            Assert.True(selected.IsSso);
            Assert.Equal("https://basic.test", selected.QuatavioServer);
            Assert.Equal("https://auth.test", selected.AuthServer);
            Assert.Equal("https://idp.test/frontdoor/saml/acme?svcId=auth", selected.AuthSsoServer);
            Assert.DoesNotContain(settings.DataSources, d => d.Name == "DefaultSSO");
            Assert.False(settings.Features.Single(f => f.Name == "WriteBack").IsEnabled);
            Assert.True(settings.WorkbookSettings.PreserveExcelFormulas);
            Assert.Contains(settings.Environments, e => e.Name == "Default");

            // The upgrade wrote the current file, with the addresses encrypted; saving and loading again keeps them.
            _kernel.Get<IApplicationSettingsRepository>().SaveHasWhatsNewNotificationSettings(false);
            // Single requires exactly one Settings.xml outside the legacy folder anywhere under
            // the settings folder.
            var currentFile = Directory.GetFiles(SettingsFolder, "Settings.xml", SearchOption.AllDirectories).Single(f => !f.StartsWith(legacyFolder));
            // Mine's address does not appear in the file text, which shows it was written
            // encrypted.
            Assert.DoesNotContain("127.0.0.1", File.ReadAllText(currentFile));

            var reloaded = _kernel.Get<IApplicationSettingsRepository>().LoadSettings();
            Assert.False(reloaded.HasWhatsNewNotification);
            // Loading again decrypts Mine's address back to its original value.
            Assert.Equal("http://127.0.0.1:1", reloaded.DataSources.Single(d => d.Name == "Mine").QuatavioServer);
            Assert.Equal("Default", reloaded.SelectedDataSourceName);
        }

        [Fact]
        public void LegacySettingsInATwoDigitVersionFolderWithNoDataSourcesKeepTheirFeatures()
        {
            // A version folder with a two-digit part, holding a file that has Features but no
            // DataSources.
            var legacyFolder = Directory.CreateDirectory(Path.Combine(SettingsFolder, "3.10")).FullName;
            File.WriteAllText(Path.Combine(legacyFolder, "Settings.xml"), @"<DorriliaExcelAddInSettings Encrypted=""false"">
  <Features><Feature Name=""WriteBack"" Enabled=""False"" /></Features>
</DorriliaExcelAddInSettings>");

            var settings = _kernel.Get<IApplicationSettingsRepository>().LoadSettings();

            Assert.False(settings.Features.Single(f => f.Name == "WriteBack").IsEnabled);
        }

        [Fact]
        public void Version1_0SettingsAreUpgradedToTheCurrentFormat()
        {
            // The file is written directly in the root, because TryUpgrade is given its path
            // explicitly.
            var file = Path.Combine(Directory.CreateDirectory(_root).FullName, "Settings.xml");
            // Starts from the version 1.0 defaults, adds "Mine", selects it and serialises the
            // result.
            var v1_0 = _kernel.Get<ApplicationSettingsFactory_V1_0>().GenerateDefaultSettings();
            v1_0.DataSources.Add(new DataSourceSettings_V1_0 { Name = "Mine", QuatavioServer = "http://127.0.0.1:1", AuthServer = "http://127.0.0.1:1", Endpoint = "/extensions/0/3/", FeaturesUrl = "http://127.0.0.1:1/a/feature-access-control-service" });
            v1_0.SelectedDataSourceName = "Mine";
            Assert.True(_kernel.Get<IApplicationSettingsSerializerProxy_V1_0>().Serialize(v1_0, file));

            Assert.True(_kernel.Get<IApplicationSettingsUpgrader>().TryUpgrade(file, new Version(4, 2), out var settings));

            Assert.Equal("http://127.0.0.1:1", settings.GetSelectedDataSourceSettings().QuatavioServer);
            // After the upgrade, Mine has no LaunchDarklyMobileKey while Default has one.
            Assert.Null(settings.GetSelectedDataSourceSettings().LaunchDarklyMobileKey);
            Assert.NotNull(settings.DataSources.Single(d => d.Name == "Default").LaunchDarklyMobileKey);
            Assert.False(settings.UseUniversalLogin);
            // The selected universal login environment is the first listed environment.
            Assert.Equal(settings.Environments.First().Name, settings.SelectedUniversalLoginEnvironment);
        }
    }
}
