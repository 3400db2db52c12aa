/*
 * Carries writable values as pairs of a dimension-member id array and a value, serialized by
 * Json.NET under "data".
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.Spreadsheet.Cell;
using Newtonsoft.Json;

namespace Dorrilia.Spreadsheet.Excel.Cell
{
  public class WritableValues<T> : IWritableValues<T>
  {
    [JsonProperty("data")]
    public IEnumerable<(long[] DimensionMembers, T Value)> Data { get; set; }

    [JsonConstructor]
    public WritableValues(IEnumerable<(long[] DimensionMembers, T Value)> data)
    {
      Data = data;
    }

    public WritableValues(IDictionary<SeedFactorHash<long>, T> data)
    {
      // The Select is deferred, so the dictionary is read, and each Set copied to an array, every
      // time Data is enumerated.
      Data = data.Select(x => (x.Key.Set.ToArray(), x.Value));
    }
  }
}
