/*
 * Each test first calls WriteFiles, which overwrites updater.ini and the two update files beside
 * the helpers assembly and makes a new empty downloads folder in the temp directory. The readers,
 * and the AdvInstallerHelper built over them, then take their settings from those files. Reader
 * values, the renaming of a bare .aiu file in the downloads folder and the removal of a stale
 * package are all checked against what the test wrote.
 */
using System.IO;
using System.Reflection;
using Installer.Helpers;
using Xunit;

namespace Dorrilia.Installer.Tests
{
    /// <summary>
    /// The readers and the updater look beside Installer.Helpers.dll, so the tests of this class share
    /// that folder's updater.ini and run one after another.
    /// </summary>
    public class UpdateCheckTests
    {
        private static readonly Assembly HelpersAssembly = typeof(AdvInstallerHelper).Assembly;
        /// <summary>
        /// CodeBase is a URI, so it is turned into a local path before its directory is taken; all
        /// the files are written to this folder.
        /// </summary>
        private static readonly string BinFolder = Path.GetDirectoryName(new System.Uri(HelpersAssembly.CodeBase).LocalPath);

        private static string WriteFiles(string localVersion, string serverVersion)
        {
            // A new GUID-named folder per call, so files left by an earlier test never reach the
            // next one.
            string downloads = Path.Combine(Path.GetTempPath(), "dorrilia-updates-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(downloads);
            // The ini's URL names the .txt copy in the same folder, and the .aiu copy holds the
            // same text. Only the version numbers differ between tests.
            File.WriteAllText(Path.Combine(BinFolder, "updater.ini"),
                $"[General]\nApplicationName=Dorrilia\nApplicationVersion={localVersion}\nDownloadsFolder={downloads}\nURL={Path.Combine(BinFolder, "Dorrilia.2_31.GA.txt")}\n");
            string update = $"[Update]\nName=Dorrilia\nVersion={serverVersion}\nURL=https://updates.invalid/Dorrilia.2_31.GA.msi\nSize=42\nServerFileName=Dorrilia.GA.msi\n";
            File.WriteAllText(Path.Combine(BinFolder, "Dorrilia.2_31.GA.txt"), update);
            File.WriteAllText(Path.Combine(BinFolder, "Dorrilia.2_31.GA.aiu"), update);
            return downloads;
        }

        /// <summary>
        /// The aiu reader is built from the file name the ini reader reports, so WriteFiles must
        /// run before this; the out parameter hands that ini reader back to the caller.
        /// </summary>
        private static AdvInstallerHelper CreateHelper(out AdvInstallerUpdaterIni ini)
        {
            ini = new AdvInstallerUpdaterIni();
            return new AdvInstallerHelper(ini, new AdvInstallerUpdaterAiu(ini.aiuFileName), new InstallerHelpersLoggingFactory<AdvInstallerHelper>());
        }

        [Fact]
        public void ReadersTakeTheIniAndTheAiuBesideTheAssembly()
        {
            string downloads = WriteFiles("2.30.0", "2.31.0");
            var ini = new AdvInstallerUpdaterIni();
            var aiu = new AdvInstallerUpdaterAiu(ini.aiuFileName);

            Assert.True(ini.HasIniFile);
            Assert.Equal("2.30.0", ini.applicationVersion);
            Assert.Equal(downloads, ini.downloadsFolder);
            Assert.Equal("Dorrilia.2_31.GA.aiu", ini.aiuFileName);
            Assert.Equal("2.31.0", aiu.Version);
            Assert.Equal("Dorrilia.GA.msi", aiu.ServerFileName);
            // The update text written by WriteFiles has no Flags line, so Flags stays null.
            Assert.Null(aiu.Flags);
        }

        [Fact]
        public void ADownloadOfANewerVersionIsFoundAndItsBareAiuFileRenamed()
        {
            // The local 2.30.0 is older than the server's 2.31.0, so a download is expected to
            // count as a newer update.
            string downloads = WriteFiles("2.30.0", "2.31.0");
            Directory.CreateDirectory(Path.Combine(downloads, "package"));
            // A file named only ".aiu" stands for the downloaded update file; the helper must
            // rename it to the aiu name given in the ini.
            File.WriteAllText(Path.Combine(downloads, ".aiu"), "");
            var helper = CreateHelper(out _);

            Assert.True(helper.AreUpdatesAlreadyDownloaded(HelpersAssembly));
            Assert.True(File.Exists(Path.Combine(downloads, "Dorrilia.2_31.GA.aiu")));
            Assert.False(File.Exists(Path.Combine(downloads, ".aiu")));
        }

        [Fact]
        public void ADownloadThatIsNotNewerIsClearedOfItsPackages()
        {
            // Local and server are both 2.31.0, so the download is not newer.
            string downloads = WriteFiles("2.31.0", "2.31.0");
            string package = Path.Combine(downloads, "package");
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(downloads, "Dorrilia.2_31.GA.aiu"), "");
            File.WriteAllText(Path.Combine(package, "Dorrilia.GA.msi"), "");
            File.WriteAllText(Path.Combine(package, "readme.txt"), "");
            var helper = CreateHelper(out _);

            Assert.False(helper.AreUpdatesAlreadyDownloaded(HelpersAssembly));
            Assert.False(File.Exists(Path.Combine(package, "Dorrilia.GA.msi")));
            // Only the package file named by the aiu's ServerFileName is deleted; readme.txt
            // survives.
            Assert.True(File.Exists(Path.Combine(package, "readme.txt")));
        }
    }
}
