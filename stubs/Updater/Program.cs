// Stand-in for the installer vendor's Updater.exe that Installer.Helpers runs. It answers from files, not a server:
// updater.ini beside it ([General] ApplicationVersion, URL, DownloadsFolder) and the update file the URL names
// (a local path or file:// URL; its [Update] section has Version, Flags ...).
//   /justcheck [-critical]        exit 0 when the update's Version is newer (and, with -critical, its Flags hold "Critical"), else 1
//   /silentall ... -justdownload  copies the update file into DownloadsFolder as <name>.aiu and the package into a subfolder
//   /silentall ... -restartapp X  installs: ApplicationVersion in updater.ini becomes the update's Version
// Missing files or switches give exit code 2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Updater
{
    public static class Program
    {
        private const int UpdatesAvailable = 0, NoUpdates = 1, InvalidParameter = 2;

        public static int Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string iniPath = Path.Combine(dir, "updater.ini");
            Dictionary<string, string> general = ReadSection(iniPath, "General");
            if (general == null || !general.TryGetValue("URL", out string url)) return InvalidParameter;
            string updatePath = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            if (!Path.IsPathRooted(updatePath)) updatePath = Path.Combine(dir, updatePath);
            Dictionary<string, string> update = ReadSection(updatePath, "Update");
            if (update == null || !update.TryGetValue("Version", out string version)) return InvalidParameter;
            general.TryGetValue("ApplicationVersion", out string local);
            bool newer = Version.Parse(version) > Version.Parse(string.IsNullOrEmpty(local) ? "0.0" : local);
            var switches = new HashSet<string>(args.Select(a => a.ToLowerInvariant()));

            if (switches.Contains("/justcheck"))
            {
                bool critical = update.TryGetValue("Flags", out string flags) && flags.IndexOf("Critical", StringComparison.OrdinalIgnoreCase) >= 0;
                return newer && (!switches.Contains("-critical") || critical) ? UpdatesAvailable : NoUpdates;
            }
            if (!switches.Contains("/silentall")) return InvalidParameter;
            if (!newer) return NoUpdates;
            if (switches.Contains("-justdownload"))
            {
                if (!general.TryGetValue("DownloadsFolder", out string downloads)) return InvalidParameter;
                string name = Path.GetFileName(updatePath);
                string package = Path.Combine(downloads, Path.GetFileNameWithoutExtension(name));
                Directory.CreateDirectory(package);
                File.Copy(updatePath, Path.Combine(downloads, Path.ChangeExtension(name, ".aiu")), true);
                update.TryGetValue("ServerFileName", out string serverFile);
                File.WriteAllText(Path.Combine(package, string.IsNullOrEmpty(serverFile) ? "update.msi" : serverFile), version);
                return UpdatesAvailable;
            }
            if (switches.Contains("-restartapp"))
            {
                string[] lines = File.ReadAllLines(iniPath);
                for (int i = 0; i < lines.Length; i++)
                    if (lines[i].Split('=')[0].Trim().Equals("ApplicationVersion", StringComparison.OrdinalIgnoreCase))
                        lines[i] = "ApplicationVersion=" + version;
                File.WriteAllLines(iniPath, lines);
                return UpdatesAvailable;
            }
            return InvalidParameter;
        }

        private static Dictionary<string, string> ReadSection(string path, string section)
        {
            if (!File.Exists(path)) return null;
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                    inSection = line.Trim('[', ']').Trim().Equals(section, StringComparison.OrdinalIgnoreCase);
                else if (inSection && line.Contains("=") && !line.StartsWith(";"))
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return values;
        }
    }
}
