/*
 * Query results whose index and value entries are arrays, under one shared status.
 */
using System.Collections.Generic;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class QueryResults
    {
        public QueryExecutionStatus Status { get; set; }

        public List<int[]> Index { get; set; }

        public List<object[]> Values { get; set; }
    }
}
