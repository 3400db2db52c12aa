using System.Collections.Generic;
using System.Linq;
using JsonNet.PrivateSettersContractResolvers;
using Newtonsoft.Json;

namespace Dorrilia.Addins.Excel
{
    /// <summary>
    /// Reads back a state stored as JSON in the workbook (e.g. the sheet property "connections").
    /// </summary>
    public static class StateSerializer<T>
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new PrivateSetterContractResolver() };

        public static T Deserialize(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }

    /// <summary>
    /// Two dictionaries are equal when both are null, or they hold the same keys with equal values.
    /// </summary>
    public static class DictionaryComparer<TKey, TValue>
    {
        public static bool Equals(IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            if (first == null || second == null) return first == second;
            return first.Count == second.Count
                   && first.All(p => second.TryGetValue(p.Key, out var value) && Equals(p.Value, value));
        }
    }

    /// <summary>
    /// As DictionaryComparer, the values being lists compared item by item in order.
    /// </summary>
    public static class DictionaryListComparer<TKey, TValue>
    {
        public static bool SequenceEquals(IDictionary<TKey, List<TValue>> first, IDictionary<TKey, List<TValue>> second)
        {
            if (first == null || second == null) return first == second;
            return first.Count == second.Count
                   && first.All(p => second.TryGetValue(p.Key, out var value)
                                     && (p.Value == value || (p.Value != null && value != null && p.Value.SequenceEqual(value))));
        }
    }
}
