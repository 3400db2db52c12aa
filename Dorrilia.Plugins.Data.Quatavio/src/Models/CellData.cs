using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [JsonConverter(typeof(CellDataConverter))]
    public class CellData : Dorrilia.Plugins.Data.Models.CellData { }
}
