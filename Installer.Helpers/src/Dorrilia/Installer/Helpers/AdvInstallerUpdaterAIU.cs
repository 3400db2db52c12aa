/*
 * Loads the fields of an update descriptor stored in INI format from its "Update" section, using
 * the Windows GetPrivateProfileString call once in the constructor. Each key with a non-empty
 * value fills its read-only property, and the rest stay null. The file path is the assembly's
 * folder combined with the given name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorrilia.Installer.Helpers
{
    public class AdvInstallerUpdaterAIU
    {
        private readonly string path;

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key,
            string Default, StringBuilder RetVal, int Size, string FilePath);

        public AdvInstallerUpdaterAIU(Assembly assemblyInfo, string AUIfullName)
        {
            Uri uri = new Uri(assemblyInfo.CodeBase);
            updaterLocation = Path.GetDirectoryName(uri.LocalPath);
            // When AUIfullName is an absolute path, Path.Combine returns it unchanged and the
            // assembly folder is ignored.
            path = Path.Combine(updaterLocation, AUIfullName);

            if (KeyExists("Name"))
            {
                Name = Read("Name");
            }
            if (KeyExists("ProductVersion"))
            {
                ProductVersion = Read("ProductVersion");
            }
            if (KeyExists("Size"))
            {
                Size = Read("Size");
            }
            if (KeyExists("MD5"))
            {
                MD5 = Read("MD5");
            }
            if (KeyExists("ServerFileName"))
            {
                ServerFileName = Read("ServerFileName");
            }
            if (KeyExists("Flags"))
            {
                Flags = Read("Flags");
            }
            if (KeyExists("URL"))
            {
                URL = Read("URL");
            }
            if (KeyExists("Version"))
            {
                Version = Read("Version");
            }
            if (KeyExists("Description"))
            {
                Description = Read("Description");
            }
        }

        public string updaterLocation { get; }

        public string Name { get; }

        public string ProductVersion { get; }

        public string URL { get; }

        public string Size { get; }

        public string MD5 { get; }

        public string ServerFileName { get; }

        public string Flags { get; }

        public string RegistryKey { get; }

        public string Version { get; }

        public string Description { get; }

        /// <summary>
        /// Returns "" for a missing file, section or key, because "" is the default value; a null
        /// section falls back to "updater.exe". Values longer than 254 characters come back cut
        /// short by the 255-character buffer.
        /// </summary>
        public string Read(string Key, string Section = "Update")
        {
            StringBuilder RetVal = new StringBuilder(255);
            GetPrivateProfileString(Section ?? "updater.exe", Key, "", RetVal, 255, path);
            return RetVal.ToString();
        }

        public bool KeyExists(string Key, string Section = "Update")
        {
            // An empty value is treated the same as a missing key.
            return Read(Key, Section).Length > 0;
        }
    }
}
