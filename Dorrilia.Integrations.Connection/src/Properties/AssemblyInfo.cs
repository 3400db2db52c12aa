using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Dorrilia.Business.Tests")]
