using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Installer.Helpers.Interfaces;

namespace Installer.Helpers
{
    /// <summary>
    /// Drives the external Updater.exe through its command-line switches and reads its exit code. 0
    /// means success, or "updates available" for the two check methods.
    /// </summary>
    public class AdvInstallerHelper : IAdvInstallerHelper
    {
        #region Fields
        private readonly IAdvInstallerUpdaterIni _iniHelper;
        private readonly IAdvInstallerUpdaterAiu _aiuHelper;

        private readonly ILoggingProxy _log;
        #endregion

        /// <summary>
        /// Both Run*CheckUpdates methods share this field, so each call replaces the source left by
        /// the previous call.
        /// </summary>
        private CancellationTokenSource tokenSource;

        #region Constructors
        #region Public Constructors
        /// <summary>
        /// Initializes an instance of <see cref="IAdvInstallerHelper"/>.
        /// </summary>
        public AdvInstallerHelper(IAdvInstallerUpdaterIni iniHelper, IAdvInstallerUpdaterAiu aiuHelper, IInstallerHelpersLoggingFactory<AdvInstallerHelper> logFactory)
        {
            _iniHelper = iniHelper;
            _aiuHelper = aiuHelper;
            _log = logFactory.Create();
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Returns the check result only when the check finishes within 3000 ms. After a timeout it
        /// returns false at once and leaves the task to end on its own.
        /// </summary>
        public async Task<bool> RunCheckUpdates(string updaterModulePath)
        {
            // Run the function
            int timeout = 3000;
            tokenSource = new CancellationTokenSource();
            Task<bool> task = Task.Run(() => { return UpdatesCheck(updaterModulePath); }, tokenSource.Token);
            // Use Task.WhenAny to wait for either the task or a timeout
            await Task.WhenAny(task, Task.Delay(timeout));
            // check if completed
            if (task.IsCompleted)
            {
                return task.Result;
            }
            // otherwise send cancel...
            tokenSource.Cancel();
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
            // and log it
            _log.Info(MethodBase.GetCurrentMethod().Name + "  updates check timed out");
            return false;
        }
        /// <summary>
        /// Follows the same timeout rule as RunCheckUpdates, but runs the critical check.
        /// </summary>
        public async Task<bool> RunCriticalCheckUpdates(string updaterModulePath)
        {
            // Run the function
            int timeout = 3000;
            tokenSource = new CancellationTokenSource();
            Task<bool> task = Task.Run(() => { return CriticalUpdatesCheck(updaterModulePath); }, tokenSource.Token);
            // Use Task.WhenAny to wait for either the task or a timeout
            await Task.WhenAny(task, Task.Delay(timeout));
            // check if completed
            if (task.IsCompleted)
            {
                return task.Result;
            }
            // otherwise send cancel...
            tokenSource.Cancel();
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
            // and log it
            _log.Info(MethodBase.GetCurrentMethod().Name + " Critical updates check timed out");
            return false;
        }

        /// <summary>
        /// Returns true only when the updater exits with 0. A missing updater, any other exit code
        /// and an exception while starting it all give false. Only a null path throws.
        /// </summary>
        public bool CriticalUpdatesCheck(string updaterModulePath)
        {
            if (updaterModulePath == null)
            {
                _log.Error($"{MethodBase.GetCurrentMethod().Name}" + ": updaterModulePath = null ");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            // check if updater exists
            if (File.Exists(updaterModulePath))
            {
                try
                {
                    // using /justcheck argument for silent update check with message - parameter -nogui will force to run silently without message !
                    Process process = Process.Start(updaterModulePath, "/justcheck -critical");
                    // wait fo exiting...
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                    {
                        _log.Info($"{MethodBase.GetCurrentMethod().Name}" + " return 0 - CRITICAL UPDATES AVAILABLE");
                        process.Close();
                        return true;
                    }
                    _log.Info($"{MethodBase.GetCurrentMethod().Name}" + " return : " + ReturnError(process.ExitCode));
                    process.Close();
                }
                catch (Exception ex)
                {
                    _log.Error($"{MethodBase.GetCurrentMethod().Name}" + "Updater.exe blocked from running: " + ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Same contract as CriticalUpdatesCheck, without the -critical switch.
        /// </summary>
        public bool UpdatesCheck(string updaterModulePath)
        {
            if (updaterModulePath == null)
            {
                _log.Error($"{MethodBase.GetCurrentMethod().Name}" + ": updaterModulePath = null ");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            // check if updater exists
            if (File.Exists(updaterModulePath))
            {
                try
                {
                    // using /justcheck argument for silent update check with message - parameter -nogui will force to run silently without message !
                    Process process = Process.Start(updaterModulePath, "/justcheck");
                    // wait fo exiting...
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                    {
                        _log.Info($"{MethodBase.GetCurrentMethod().Name}" + " return 0 - UPDATES AVAILABLE");
                        process.Close();
                        return true;
                    }
                    _log.Info($"{MethodBase.GetCurrentMethod().Name}" + " return : " + ReturnError(process.ExitCode));
                    process.Close();
                }
                catch (Exception ex)
                {
                    _log.Error($"{MethodBase.GetCurrentMethod().Name}" + "Updater.exe blocked from running: " + ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Maps an updater exit code to a display string. Negative exit codes are formatted as
        /// 32-bit hex, so they reach the 0xE... cases. For example, -536870895 becomes "E0000011"
        /// and then "0xE0000011".
        /// </summary>
        public string ReturnError(int decimalExitCode)
        {
            string comment = InstallerUIStrings.AdvErr_0x0; // initial for UI...
            string hexExitCode = "0x" + HexDecimalConverter.DecimalToHex(decimalExitCode).ToUpper();
            switch (hexExitCode)
            {
                // OS error codes
                case "0":
                // The "0x" prefix is always added, so a zero exit code arrives here as "0x0".
                case "0x0":
                    {
                        comment = InstallerUIStrings.AdvErr_0x0;
                        break;
                    }
                // U/o
                case "0xE0000011":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000011;
                        break;
                    }
                // U/o
                case "0xE0000019":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000019;
                        break;
                    }
                // U/o
                case "0xE000001A":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE000001A;
                        break;
                    }
                // U/o
                case "0xE0000028":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000028;
                        break;
                    }
                case "0xE0000001":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000001;
                        break;
                    }
                case "0xE0000002":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000002;
                        break;
                    }
                case "0xE0000003":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000003;
                        break;
                    }
                case "0xE0000004":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000004;
                        break;
                    }
                case "0xE0000005":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000005;
                        break;
                    }
                case "0xE0000006":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000006;
                        break;
                    }
                case "0xE0000007":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000007;
                        break;
                    }
                case "0xE000000E":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE000000E;
                        break;
                    }
                case "0xE0000014":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000014;
                        break;
                    }
                case "0xE0000018":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000018;
                        break;
                    }
                case "0xE0000027":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000027;
                        break;
                    }
                case "0xE0000029":
                    {
                        comment = InstallerUIStrings.AdvErr_0xE0000029;
                        break;
                    }
                default:
                    {
                        // Unknown codes show both forms. For example, 255 gives "255" followed by
                        // " hex:FF".
                        comment = InstallerUIStrings.AdvErr_Unknown + decimalExitCode.ToString() + " hex:" + HexDecimalConverter.DecimalToHex(decimalExitCode).ToUpper();
                        break;
                    }
            }
            return comment;
        }

        /// <summary>
        /// Determine whether the updater module is avaliable next the Installer.Helpers.dll. Can be used to decide whether to call
        /// <see cref="DownloadUpdates"/>.
        /// </summary>
        /// <returns>A value indicating whether the updater module is present in the current executing directory. This requires the
        /// "Updater.exe" file to exist in the same directory as the Installer.Helpers.dll library.</returns>
        public bool HasUpdater =>
            File.Exists(GetUpdaterModulePath(Assembly.GetExecutingAssembly())); // updater.exe placed in the same directory as original app exe

        /// <summary>
        /// Given the application assembly containing this helper, gets the expected path to the updater module.
        /// </summary>
        /// <returns>The expected path to the <c>Updater.exe</c> module.</returns>
        public string GetUpdaterModulePath(Assembly assemblyInfo)
        {
            if (assemblyInfo == null)
                throw new ArgumentNullException(nameof(assemblyInfo));

            var localPath = new Uri(assemblyInfo.CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(localPath), "Updater.exe");
        }

        /// <summary>
        /// Immediately installs the latest available downloads. After calling <see cref="HasUpdater"/>, this uses
        /// the <c>Updater.exe</c> module to install any pending updates downloaded.
        /// </summary>
        /// 
        public bool InstallNow(string updaterModulePath, string executingAssembly)
        {
            // Blocks until the updater exits. A null path throws, but a path to a missing file
            // only logs and returns false. Double quotes are removed from executingAssembly so it
            // stays inside one quoted argument, and a null value becomes an empty quoted argument.
            if (updaterModulePath == null)
            {
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            // check if updater exists
            if (!File.Exists(updaterModulePath))
            {
                _log.Error(MethodBase.GetCurrentMethod().Name + ": updaterModulePath == null");
                return false;
            }
            // update with quiet installation and restarting app...
            // remember to use /passive argument in WiX installation...
            // for checking error there could be check code...
            Process process = Process.Start(updaterModulePath, "/silentall -nofreqcheck -restartapp \"" + executingAssembly?.Replace("\"", "") + "\"");
            process.WaitForExit();
            if (process.ExitCode == 0)
            {
                return true;
            }
            _log.Error(MethodBase.GetCurrentMethod().Name + ": " + ReturnError(process.ExitCode));
            return false;
        }

        /// <summary>
        /// Downloads any available updates for the given application.
        /// </summary>
        /// <param name="updaterModulePath">The path to the updater tool. <see cref="HasUpdater"/></param>
        /// <returns>A <see cref="Task"/> for running the updater task.</returns>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="updaterModulePath"/> cannot be <c>null</c></exception>
        public async Task DownloadUpdates(string updaterModulePath)
        {
            // The bool result of Downloading is discarded, so callers learn of a failed download
            // only from the log.
            if (updaterModulePath == null)
            {
                _log.Error(MethodBase.GetCurrentMethod().Name + ": updaterModulePath == null");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            // log it
            _log.Info(InstallerUIStrings.Installer_DownloadStarted);
            // with async...
            await Downloading(updaterModulePath);
        }

        /// <summary>
        /// This method contains no await. The updater is therefore started and waited for
        /// synchronously on the caller's thread, and the returned task is already complete.
        /// </summary>
        private async Task<bool> Downloading(string updaterModulePath)
        {
            if (updaterModulePath == null)
            {
                _log.Error(MethodBase.GetCurrentMethod().Name + ": updaterModulePath == null");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            // log it
            _log.Info(InstallerUIStrings.Installer_DownloadStarted);
            // using /silentall argument for silent update check with message - parameter -nogui for no message from plugin!
            Process process = Process.Start(updaterModulePath, "/silentall -nogui -nofreqcheck -justdownload");
            process.WaitForExit();
            if (process.ExitCode == 0)
            {
                _log.Info(InstallerUIStrings.Installer_Downloading);
                return true;
            }
            _log.Info(MethodBase.GetCurrentMethod().Name + " " + ReturnError(process.ExitCode));
            return false;
        }
        /// <summary>
        /// .cs> and .aiu> HTM detection. We need to work with old stuff only (downloads).
        /// </summary>
        public bool AreUpdatesAlreadyDownloaded(Assembly assemblyInfo)
        {
            // Returns true only when three things hold: the .aiu file exists or can be recovered
            // from a bare ".aiu", the downloads folder has a subfolder, and the server version is
            // newer than the local one.
            if (assemblyInfo == null)
            {
                _log.Error(MethodBase.GetCurrentMethod().Name + ": assemblyInfo == null");
                throw new ArgumentNullException(nameof(assemblyInfo));
            }
            // File.Exists is tested first, so FindAndFixAiuFile is called only when the expected
            // .aiu file is missing.
            if (
                !File.Exists(Path.Combine(_iniHelper.downloadsFolder, _iniHelper.aiuFileName))
                &&
                !(FindAndFixAiuFile(_iniHelper.downloadsFolder, _iniHelper.aiuFileName, assemblyInfo))
               )
            {
                return false;
            }

            // is there something to update - useful for someone who has problems with updater...
            if (Directory.Exists(_iniHelper.downloadsFolder))
            {
                // Only subfolders count, so files lying directly in the downloads folder do not
                // mark a download. Version.Parse throws on a null version or one not in
                // major.minor[.build[.revision]] form. The ini and aiu readers leave missing keys
                // null.
                DirectoryInfo dir = new DirectoryInfo(_iniHelper.downloadsFolder);
                // where is something
                if (dir.GetDirectories().Length != 0)
                {
                    // check version
                    Version onServerVersion = Version.Parse(_aiuHelper.Version);
                    Version local = Version.Parse(_iniHelper.applicationVersion);
                    // An equal version is treated like an older one: the packages are cleared and
                    // false is returned.
                    if (onServerVersion <= local)
                    {
                        // remove
                        RemoveSubFolderContents(dir);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delete msi files in the subfolders if version on server older than local
        /// </summary>
        /// <param name="directory"></param>
        private void RemoveSubFolderContents(DirectoryInfo directory)
        {
            // Only files directly inside each first-level subfolder are touched. The extension
            // test is a substring match, so any extension containing "msi" is deleted.
            if (directory != null)
            {
                DirectoryInfo[] subDirectories = directory.GetDirectories();
                foreach (DirectoryInfo subDirectory in subDirectories)
                {
                    // A failure ends the work on that subfolder, but the loop still moves on to
                    // the next one.
                    try
                    {
                        // delete all
                        FileInfo[] files = subDirectory.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            if (file.Extension.Contains("msi"))
                            {
                                // FileInfo.Delete refuses read-only files, so that attribute is
                                // cleared first.
                                file.IsReadOnly = false;
                                file.Attributes = FileAttributes.Normal;
                                file.Delete();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Issue when deleting existing msi in the updates folder. Ex.Message: " + ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Renames a file stored under the bare name ".aiu" to the expected name. This happens only
        /// when all four aiu values are present and the names agree.
        /// </summary>
        private bool FindAndFixAiuFile(string folder, string filename, Assembly assemblyInfo)
        {
            string oldFilename = Path.Combine(folder, ".aiu");
            if (File.Exists(oldFilename))
            {
                // see server file. If ok, rename ".aiu" to "somefile.aiu"
                if (
                    string.IsNullOrEmpty(_aiuHelper.Version)
                    ||
                    string.IsNullOrEmpty(_aiuHelper.URL)
                    ||
                    string.IsNullOrEmpty(_aiuHelper.ServerFileName)
                    ||
                    string.IsNullOrEmpty(_aiuHelper.Size)
                    )
                {
                    return false;
                }
                // filename needs at least three dot-separated parts and the server name at least
                // two, or the indexing below throws. For example, "app.x.y.aiu" matches
                // "App.Y.txt": "app" equals "App" and "y" equals "Y" when case is ignored.
                string[] fileString = filename.Split('.');
                string[] fileServerString = _aiuHelper.ServerFileName.Split('.');

                if (fileString[0].ToLower() != fileServerString[0].ToLower())
                {
                    return false;
                }
                // concatenate...
                if (fileString[2].ToLower() != fileServerString[1].ToLower())
                {
                    return false;
                }
                // AreUpdatesAlreadyDownloaded calls this only after finding that the target name
                // does not exist.
                System.IO.File.Move(oldFilename, Path.Combine(folder, filename));
                System.IO.File.Delete(oldFilename);
                return true;
            }
            return false;
        }
        #endregion
    }
}
