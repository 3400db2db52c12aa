/*
 * One query result: a status, an int index list, untyped values and a list of writable entries as
 * strings.
 */
using System.Collections.Generic;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class QueryResult
    {
        public QueryExecutionStatus Status { get; set; }

        public List<int> Index { get; set; }

        public List<object> Values { get; set; }

        public List<string> Writables { get; set; }
    }
}
