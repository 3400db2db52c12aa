using System.Reflection;
using System.Runtime.CompilerServices;

// SettingsModule names the settings folder after this version; 4.4 is the version whose files are in the current (V1_1) format.
[assembly: AssemblyVersion("4.4.0.0")]
[assembly: InternalsVisibleTo("Dorrilia.Settings.Tests")]
