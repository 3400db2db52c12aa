/*
 * Runs an external updater executable with command-line switches to check for normal or critical
 * updates, download them silently, or install them. It reads the updater's exit code: 0 means
 * success or updates available, and ReturnError turns any other code into a readable message. The
 * two Run methods move the blocking checks onto the thread pool and give up after three seconds,
 * returning false while the updater keeps running. AreUpdatesAlreadyDownloaded reads the updater's
 * ini file and the downloaded .aiu descriptor through AdvInstallerUpdaterIni and
 * AdvInstallerUpdaterAIU. It deletes old msi files when the download is not newer than the
 * installed version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Logging.AddinLogger;

namespace Dorrilia.Installer.Helpers
{
    public class AdvInstallerHelper
    {
        /// <summary>
        /// Replaced by each RunCheckUpdates or RunCriticalCheckUpdates call, and cancelled only
        /// when that call times out.
        /// </summary>
        private static CancellationTokenSource tokenSource;
        private static readonly AddinLogger Log = new AddinLogger(typeof(AdvInstallerHelper));

        /// <summary>
        /// Races UpdatesCheck on the thread pool against a three-second delay. The result is true
        /// only when the check finishes in time and the updater exited with 0. A check that fails
        /// in time, such as on a null path, rethrows through task.Result as an AggregateException.
        /// </summary>
        public static async Task<bool> RunCheckUpdates(string updaterModulePath, string requestingMethod)
        {
            // Milliseconds for Task.Delay, so 3000 gives the updater three seconds to answer.
            const int timeout = 3000;
            tokenSource = new CancellationTokenSource();
            Task<bool> task = Task.Run(
                    () => { return UpdatesCheck(updaterModulePath, requestingMethod); },
                    tokenSource.Token);

            //return task from updatecheck if within timeout, else cancel
            Task completedTask = await Task.WhenAny(task, Task.Delay(timeout));
            // WhenAny returns whichever task finished first, so a reference match means the check
            // beat the delay.
            if (completedTask == task)
            {
                return task.Result;
            }
            else
            {
                // The token only stops the delegate if it has not started yet; an updater process
                // that is already running is not stopped by this.
                tokenSource.Cancel();
                // The updater run is left to finish in the background; a fault it raises is
                // observed there.
                task.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                Log.Info(requestingMethod + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  updates check timed out");
                return false;
            }
        }

        /// <summary>
        /// Same race as RunCheckUpdates, but around CriticalUpdatesCheck, and it overwrites the
        /// same shared token source.
        /// </summary>
        public static async Task<bool> RunCriticalCheckUpdates(string updaterModulePath, string requestingMethod)
        {
            const int timeout = 3000;
            tokenSource = new CancellationTokenSource();
            Task<bool> task = Task.Run(
                    () => { return CriticalUpdatesCheck(updaterModulePath, requestingMethod); },
                    tokenSource.Token);

            //return task from updatecheck if within timeout, else cancel
            Task completedTask = await Task.WhenAny(task, Task.Delay(timeout));
            if (completedTask == task)
            {
                return task.Result;
            }
            else
            {
                tokenSource.Cancel();
                // Reading Exception marks a later fault as observed, so it is not reported as an
                // unobserved task exception when the task is collected.
                task.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                Log.Info(requestingMethod + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Critical updates check timed out");
                return false;
            }
        }

        /// <summary>
        /// Starts the updater with "/justcheck -critical" and blocks until it exits. It returns
        /// true only for exit code 0, logs any other code through ReturnError, and returns false
        /// without starting anything when the updater file is missing.
        /// </summary>
        public static bool CriticalUpdatesCheck(string updaterModulePath, string requestingMethod = null)
        {
            if (updaterModulePath == null)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + ": updaterModulePath = null ");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            if (File.Exists(updaterModulePath))
            {
                Process updaterCheck = Process.Start(updaterModulePath, "/justcheck -critical");
                // Waits with no limit, so the three-second timeout in the Run methods bounds only
                // the caller, not this thread.
                updaterCheck.WaitForExit();
                if (updaterCheck.ExitCode == 0)
                {
                    Log.Info(requestingMethod + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " return 0 " + "- CRITICAL UPDATES AVAILABLE");
                    updaterCheck.Close();
                    return true;
                }
                else
                {
                    Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + " return : " + ReturnError(updaterCheck.ExitCode));
                    updaterCheck.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow as CriticalUpdatesCheck with only "/justcheck", so exit code 0 means any
        /// update is available.
        /// </summary>
        public static bool UpdatesCheck(string updaterModulePath, string requestingMethod = null)
        {
            if (updaterModulePath == null)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + ": updaterModulePath = null ");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            if (File.Exists(updaterModulePath))
            {
                Process updaterCheck = Process.Start(updaterModulePath, "/justcheck");
                updaterCheck.WaitForExit();
                if (updaterCheck.ExitCode == 0)
                {
                    Log.Info(requestingMethod + " " + System.Reflection.MethodBase.GetCurrentMethod().Name + " return 0 " + "- UPDATES AVAILABLE");
                    updaterCheck.Close();
                    return true;
                }
                else
                {
                    Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + " return : " + ReturnError(updaterCheck.ExitCode));
                    updaterCheck.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Maps an exit code to a localized message by formatting it as "0x" plus uppercase hex.
        /// For example, -536870895 formats as E0000011 in two's complement and matches
        /// "0xE0000011", while 0 becomes "0x0".
        /// </summary>
        public static string ReturnError(int decimalExitCode)
        {
            string message;

            switch ("0x" + HexDecimalConverter.DecimalToHex(decimalExitCode).ToUpper())
            {
                case "0":
                case "0x0":
                    message = InstallerUIStrings.AdvErr_0x0;
                    break;
                case "0xE0000011":
                    message = InstallerUIStrings.AdvErr_0xE0000011;
                    break;
                case "0xE0000019":
                    message = InstallerUIStrings.AdvErr_0xE0000019;
                    break;
                case "0xE000001A":
                    message = InstallerUIStrings.AdvErr_0xE000001A;
                    break;
                case "0xE0000028":
                    message = InstallerUIStrings.AdvErr_0xE0000028;
                    break;
                case "0xE0000001":
                    message = InstallerUIStrings.AdvErr_0xE0000001;
                    break;
                case "0xE0000002":
                    message = InstallerUIStrings.AdvErr_0xE0000002;
                    break;
                case "0xE0000003":
                    message = InstallerUIStrings.AdvErr_0xE0000003;
                    break;
                case "0xE0000004":
                    message = InstallerUIStrings.AdvErr_0xE0000004;
                    break;
                case "0xE0000005":
                    message = InstallerUIStrings.AdvErr_0xE0000005;
                    break;
                case "0xE0000006":
                    message = InstallerUIStrings.AdvErr_0xE0000006;
                    break;
                case "0xE0000007":
                    message = InstallerUIStrings.AdvErr_0xE0000007;
                    break;
                case "0xE000000E":
                    message = InstallerUIStrings.AdvErr_0xE000000E;
                    break;
                case "0xE0000014":
                    message = InstallerUIStrings.AdvErr_0xE0000014;
                    break;
                case "0xE0000018":
                    message = InstallerUIStrings.AdvErr_0xE0000018;
                    break;
                case "0xE0000027":
                    message = InstallerUIStrings.AdvErr_0xE0000027;
                    break;
                case "0xE0000029":
                    message = InstallerUIStrings.AdvErr_0xE0000029;
                    break;
                default:
                    // Example: exit code 5 builds "0x5", matches no case, and yields the unknown
                    // text followed by "5 hex:5"; the hex here has no prefix.
                    message = InstallerUIStrings.AdvErr_Unknown + decimalExitCode + " hex:" + HexDecimalConverter.DecimalToHex(decimalExitCode).ToUpper();
                    break;
            }
            return message;
        }

        /// <summary>
        /// Converts the assembly's CodeBase file URI to a local path and places Updater.exe in the
        /// same folder; an assembly at C:\Addin\Addin.dll gives C:\Addin\Updater.exe. It does not
        /// check that the file exists.
        /// </summary>
        public static string GetUpdaterModulePath(Assembly assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                throw new ArgumentNullException(nameof(assemblyInfo));
            }
            Uri uri = new Uri(assemblyInfo.CodeBase);
            string path = Path.GetDirectoryName(uri.LocalPath);
            string aupath = Path.Combine(path, "Updater.exe");
            return aupath;
        }

        /// <summary>
        /// Starts a silent install that restarts the given application and returns at once. True
        /// means only that the updater was started, not that the install succeeded; a missing
        /// updater file is logged and gives false.
        /// </summary>
        public static bool InstallNow(string updaterModulePath, string executingAssembly)
        {
            if (updaterModulePath == null)
            {
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            if (!File.Exists(updaterModulePath))
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name +
                          ": updaterModulePath == null");
                return false;
            }
            // The quotes keep an application path that contains spaces as a single argument to
            // -restartapp.
            Process.Start(updaterModulePath, "/silentall -nofreqcheck -restartapp \"" + executingAssembly + "\"");
            return true;
        }

        /// <summary>
        /// Validates the path, then awaits Downloading and discards its true or false result, so
        /// callers cannot tell whether the download succeeded.
        /// </summary>
        public static async Task DownloadUpdates(string updaterModulePath)
        {
            //Parameters files which need to be set in same directory with updater.exe
            if (updaterModulePath == null)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name +
                          ": updaterModulePath == null");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            Log.Info(InstallerUIStrings.Installer_DownloadStarted);
            // Downloading has no await inside, so the whole download, including the wait for the
            // updater to exit, runs on the calling thread before this task completes.
            await Downloading(updaterModulePath);
        }

        /// <summary>
        /// Starts the updater in silent, no-GUI, download-only mode and waits for it. It returns
        /// true for exit code 0; otherwise it logs the mapped error and returns false. It does not
        /// check that the file exists, so a missing updater fails inside Process.Start.
        /// </summary>
        private static async Task<bool> Downloading(string updaterModulePath)
        {
            if (updaterModulePath == null)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + ": updaterModulePath == null");
                throw new ArgumentNullException(nameof(updaterModulePath));
            }
            Log.Info(InstallerUIStrings.Installer_DownloadStarted);
            Process checkforUpdates = Process.Start(updaterModulePath,
                                                     "/silentall -nogui -nofreqcheck -justdownload");
            checkforUpdates.WaitForExit();

            if (checkforUpdates.ExitCode == 0)
            {
                Log.Info(InstallerUIStrings.Installer_Downloading);
                return true;
            }
            else
            {
                Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + " " + ReturnError(checkforUpdates.ExitCode));
                return false;
            }
        }

        // called at start of update checks to check if latest download present
        public static bool AreUpdatesAlreadyDownloaded(Assembly assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name + ": assemblyInfo == null");
                throw new ArgumentNullException(nameof(assemblyInfo));
            }

            // Both descriptors are read relative to the assembly's folder. updater.ini supplies
            // the installed version and the downloads folder, and the .aiu file named after the
            // update URL supplies the newest version offered.
            AdvInstallerUpdaterIni appIni = new AdvInstallerUpdaterIni(assemblyInfo);

            // Path.Combine throws if the ini lacks DownloadsFolder or URL, because those
            // properties stay null.
            AdvInstallerUpdaterAIU aiu = new AdvInstallerUpdaterAIU(assemblyInfo,
                                                                    Path.Combine(appIni.downloadsFolder, appIni.aiuFileName));
            DirectoryInfo[] versions;
            if (Directory.Exists(appIni.downloadsFolder))
            {
                DirectoryInfo directory = new DirectoryInfo(appIni.downloadsFolder);
                versions = directory.GetDirectories();
                // Any subfolder counts as a download and its contents are not examined; an absent
                // or empty downloads folder gives false.
                if (versions.Length != 0)
                {
                    // Version.Parse throws when either file lacks its version key or holds a
                    // malformed one.
                    Version latestVersionAvailable = Version.Parse(aiu.Version);
                    Version versionCurrentlyInstalled = Version.Parse(appIni.applicationVersion);

                    // Versions compare part by part, so 2.10.0 is newer than 2.9.0. An .aiu
                    // version of 2.1.0 against an installed 2.0.5 returns true, while 2.0.5
                    // against 2.0.5 deletes the old msi files and returns false.
                    if ((latestVersionAvailable <= versionCurrentlyInstalled))
                    {
                        RemoveSubFolderContents(directory);
                        return false;
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the matching files in each direct subfolder and leaves the subfolders themselves
        /// and any deeper levels in place.
        /// </summary>
        private static void RemoveSubFolderContents(DirectoryInfo directory)
        {
            // tidy up downloads folder to get rid of msi installers which are not the same version as the app.
            if (directory == null)
            {
                return;
            }

            DirectoryInfo[] subFolders = directory.GetDirectories();
            foreach (DirectoryInfo subdir in subFolders)
            {
                // A failure skips the rest of that subfolder's files; it is logged and the loop
                // moves on to the next subfolder.
                try
                {
                    foreach (FileInfo fileInfo in subdir.GetFiles())
                    {
                        // Only a substring is tested, so extensions such as ".msix" also match.
                        if (fileInfo.Extension.Contains("msi"))
                        {
                            // FileInfo.Delete fails on a read-only file, so the flag and other
                            // attributes are cleared first.
                            fileInfo.IsReadOnly = false;
                            fileInfo.Attributes = FileAttributes.Normal;
                            fileInfo.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"Issue when deleting existing msi in the updates folder. Ex.Message: {ex.Message}");
                }
            }
        }
    }
}
