/*
 * Reads update details from an INI-style file beside a given assembly, using the Windows
 * GetPrivateProfileString call. The constructor finds the folder from the assembly's code base,
 * joins it with the file name into path, and then fills each property from the Update section.
 * KeyExists reads through Read, so every key that is present is read twice, and a key that is
 * missing or empty leaves its property null.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

// This is a helper class for reading AIU (Advanced Installer Update) files.


namespace Installer.Helpers
{
   public class AdvInstallerUpdaterAIU 
    {
       // Variables
       string path;

        /// <summary>
        /// Copies the value of Key under Section in the file at FilePath into RetVal, writing
        /// Default instead when the key is absent; the Unicode charset binds the wide-character
        /// entry point.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key,
            string Default, StringBuilder RetVal, int Size, string FilePath);

        public string updaterLocation { get; }

        // AIU attributes are now publicly accessible as readonly strings
        public string Name { get;}

        public string ProductVersion { get; }

        public string URL { get; }

        public string Size { get; }

        public string MD5 { get; }

        public string ServerFileName { get; }

        public string Flags { get; }

        public string RegistryKey { get; }

        public string Version { get; }

        public string Description { get; }

        // Constructor, accepting a container for the updater executable
        public AdvInstallerUpdaterAIU(Assembly assemblyInfo, string AUIfullName)
        {
            // Get folder of the assembly
            var uri = new System.Uri(assemblyInfo.CodeBase);
            // LocalPath turns the file URI from CodeBase into an ordinary path, so the file is
            // looked up beside the loaded assembly.
            updaterLocation = Path.GetDirectoryName(uri.LocalPath);

            // Collect path where file is defined
            path = Path.Combine(updaterLocation, AUIfullName);

            // Grab the updated attributes
            if (KeyExists("Name", "Update"))
            {
                Name = Read("Name", "Update");
            }

            if (KeyExists("ProductVersion", "Update"))
            {
                ProductVersion = Read("ProductVersion", "Update");
            }

            if (KeyExists("Size", "Update"))
            {
                Size = Read("Size", "Update");
            }

            if (KeyExists("MD5", "Update"))
            {
                MD5 = Read("MD5", "Update");
            }

            if (KeyExists("ServerFileName", "Update"))
            {
                ServerFileName = Read("ServerFileName", "Update");
            }

            if (KeyExists("Flags", "Update"))
            {
                Flags = Read("Flags", "Update");
            }

            if (KeyExists("URL", "Update"))
            {
                URL = Read("URL", "Update");
            }

            if (KeyExists("Version", "Update"))
            {
                Version = Read("Version", "Update");
            }

            if (KeyExists("Description", "Update"))
            {
                Description = Read("Description", "Update");
            }
        }

        //Read value from AUI file
        public string Read(string Key, string Section = "Update")
        {
            var RetVal = new StringBuilder(255);
            // A null Section falls back to the updater.exe section, and an absent key gives the
            // empty default; the 255-character buffer includes the terminator, so longer values
            // come back cut short.
            GetPrivateProfileString(Section ?? "updater.exe", Key, "", RetVal, 255, path);
            return RetVal.ToString();
        }

        // Check if key exists
        public bool KeyExists(string Key, string Section = "Update")
        {
            // An empty value counts as missing, so a line such as Flags= gives Length 0 and
            // returns false.
            return (Read(Key, Section).Length > 0);
        }
    }
}
