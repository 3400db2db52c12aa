/*
 * Status returned for a query: its code, untyped stale and format lists, and the Metric for the
 * run.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class QueryExecutionStatus
    {
        public QueryCode Code { get; set; }

        public List<object> Stales { get; set; }

        public List<object> Formats { get; set; }
        public Metric Metric { get; set; }
    }
}
