using Dorrilia.Office.Resources;
using Dorrilia.Plugins.Excel.GUI.Models;
using Installer.Helpers;
using Xunit;

namespace Dorrilia.Resources.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// The Designer classes read the .resx embedded under their manifest names: a missing embed
        /// throws MissingManifestResourceException or shows the key name instead of the text.
        /// </summary>
        [Fact]
        public void DesignerClassesShowTheEmbeddedTexts()
        {
            Assert.Equal("Select All", LocalisedResource.SelectAll);
            Assert.Equal("Refreshing component Chart 1...", string.Format(LocalisedResource.ProgressRefreshingSingleComponent, "Chart 1", 2, 3, 4));
            Assert.Equal("Install Now", InstallerUIStrings.Installer_InstallNow);
            Assert.Equal("Sign In", new RibbonStringProvider().Ribbon_LoginBtn);
            Assert.Equal(32, new RibbonIconProvider().Login_32.Width);
        }
    }
}
