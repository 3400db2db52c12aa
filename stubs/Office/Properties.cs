// Stand-in for the Office interop assemblies: lets the ExcelDna stand-in reach sheet ids, names and selections.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ExcelDna.Integration")]
