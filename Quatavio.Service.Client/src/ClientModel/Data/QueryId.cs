/*
 * Wraps the query Guid that JSON carries as "queryId".
 */
using System;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class QueryId
    {
        [JsonProperty("queryId")] public Guid Id { get; set; }
    }
}
